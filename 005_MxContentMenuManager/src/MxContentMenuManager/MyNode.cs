/*
 * Holds one file extension as a row of the tree model. The designer's node controls read Icon,
 * Extension, ApplicationType and ContextMenuState by property name, and MainForm reads IsContained
 * to choose which button to enable.
 */
using MxLanguage;

namespace MxContentMenuManager
{
  using ExtendedControls.Tree;

  internal class MyNode : Node
  {
    #region Fields

    private string _extension;
    private string _type;
    private bool _contextMenuState;
    private System.Drawing.Image _icon;
    
    #endregion
    
    #region Constructor

    public MyNode(string extension, string apptype, bool contextMenuState, System.Drawing.Image icon)
      : base()
    {
      this._extension = extension;  
      this._type = apptype;
      this._contextMenuState = contextMenuState;
      this._icon = icon;
    }

    #endregion
    
    #region Properties
    
    public string Extension
    {
      get
      {
        return this._extension;
      }
    }

    public string ApplicationType
    {
      get
      {
        return this._type;
      }
    }

    /// <summary>
    /// Turns the stored flag into localized text for the third column. Both it and IsContained come
    /// from the same field.
    /// </summary>
    public string ContextMenuState
    {
      get
      {
        if(!this._contextMenuState)
        {
          return MxLanguage.Properties.Resources.StringNotContain;
        }
        else
        {
          return MxLanguage.Properties.Resources.StringContain;
        }
      }
    }
    
    public System.Drawing.Image Icon
    {
      get 
      { 
        return this._icon; 
      }
    }

    public bool IsContained
    {
      get
      {
        return this._contextMenuState;
      }
    }
    
    /// <summary>
    /// Every row is a leaf, so the tree shows a flat list without expanders.
    /// </summary>
    public override bool IsLeaf 
    {
      get 
      { 
        return true; 
      }
    }

    #endregion
  }
}
