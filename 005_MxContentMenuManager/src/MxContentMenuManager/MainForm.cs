/*
 * Lets the user choose, for each file extension registered under HKEY_CLASSES_ROOT, whether it
 * shows in the context menu's "New" entry, by creating or deleting a ShellNew subkey under that
 * extension. The constructor queues FillListTask on the dispatcher, which walks the registry and
 * adds one MyNode row per extension. Selecting a row enables either Add or Remove from that row's
 * state. Both buttons edit the registry, then dispose the running fill pass and queue a fresh one,
 * so the list shows the new state; _dispatcher and _fillMachine are the shared state that makes
 * this restart possible.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Common.Core;
using Microsoft.Win32;
using ExtendedControls;
using MxLanguage;

namespace MxContentMenuManager
{
  using ExtendedControls.Tree;

  ///<summary>
  /// Represents the dialog of MxContentMenuManager.
  ///</summary>
  public partial class MainForm : Form
  {
    #region Nested Types
    
    /// <summary>
    /// Column indexes into _list.Columns, in the order the designer adds the three columns; used
    /// for localized headers and width sharing.
    /// </summary>
    private enum Columns : int
    {
      Extension = 0,
      AppType = 1,
      AppTarget = 2,
    }

    #endregion
    
    #region Fields
    
    /// <summary>
    /// Kept from the constructor so AddEntry and RemoveEntry can queue a new fill pass.
    /// </summary>
    private Dispatcher _dispatcher;
    private TreeModel _treeModel = new TreeModel();
    // The fill pass that runs now; a new pass disposes it, so two passes never add rows together.
    private Machine _fillMachine;
    
    #endregion
    
    #region Constructor
    
    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    public MainForm(Dispatcher dispatcher)
    {
      InitializeComponent();
      
      // Sizes the columns once before the form is shown, because the Resize event may not fire for
      // the initial size.
      this._list_Resize(this._list, EventArgs.Empty);
      this._list.Model = this._treeModel;
      
      //--- Icon
      this.Icon = MxLanguage.Properties.Resources.PC_Check_Tuning;

      //--- Window title.
      this.Text = MxLanguage.Properties.Resources.MxContentMenuManagerText;
      
      //--- Columns header names
      for(int i = 0; i < this._list.Columns.Count; i++)
      {
        // Maps each column index to its localized header text.
        switch (i) 
        {
          case (int)MainForm.Columns.Extension:
            this._list.Columns[i].Header = MxLanguage.Properties.Resources.StringExtension;
            break;
          case (int)MainForm.Columns.AppType:
            this._list.Columns[i].Header = MxLanguage.Properties.Resources.StringTypeOfApplication;
            break;
          case (int)MainForm.Columns.AppTarget:
            this._list.Columns[i].Header = MxLanguage.Properties.Resources.StringContextMenuState;
            break;
        }
      }

      // Skinning & control sizes.
      SkinForm.ApplySkin (this);
      
      // Must be stored here, because the edit methods later restart filling through this
      // dispatcher.
      this._dispatcher = dispatcher;
      // Start getting and filling the list.
      dispatcher.AddCyclic (this._fillMachine = new Machine(FillListTask(), MachineState.Waiting));
      
      // Automatic localization.
      Localizer.ApplyResources (this, typeof (MxLanguage.MxContentMenuManager));
    }
    #endregion
    
    #region Methods
    
    private void _skinSmallButtonCancel_Click(object sender, EventArgs e)
    {
      this.Close();
    }
    
    private void _list_Resize(object sender, EventArgs e)
    {
      // Splits the width left after the scroll bar as one sixth, two sixths and the rest. For
      // example, a width of 621 leaves 600, giving 100, 200 and 300.
      int width = this._list.Width - 21 /* Beacause vertical scroll bar */;
      
      if (width > 0)
      {
        int used = 0;
        for (Columns column = Columns.Extension; column <= Columns.AppTarget; column++)
        {
          TreeColumn tree_column = this._list.Columns[(int) column];
          switch (column)
          {
            case Columns.Extension: used += tree_column.Width = width / 6; break;
            case Columns.AppType:   used += tree_column.Width = width * 2 / 6; break;
            // The last column takes whatever remains, so integer division never leaves a gap. For
            // example, 100 gives 16, 33 and 51.
            case Columns.AppTarget: tree_column.Width = width - used; break;
          }
        }
      }
    }
    
    private void _skinSmallButtonRemove_Click(object sender, EventArgs e)
    {
      MyNode node = this._list.SelectedNode.Tag as MyNode;
      if(node != null)
      {
        this.RemoveEntry(node.Extension);
      }
    }
    
    private void skinSmallButtonAdd_Click(object sender, EventArgs e)
    {
      MyNode node = this._list.SelectedNode.Tag as MyNode;
      if(node != null)
      {
        this.AddEntry(node.Extension);
      }
    }

    /// <summary>
    /// At most one button is enabled: Remove when the row's extension already has ShellNew, Add
    /// when it does not. Both stay disabled when nothing is selected or the tag is not a MyNode.
    /// </summary>
    private void _list_SelectionChanged(object sender, EventArgs e)
    {
      this._skinSmallButtonAdd.Enabled = false;
      this._skinSmallButtonRemove.Enabled = false;
      if(this._list.SelectedNode != null)
      {
        MyNode node = this._list.SelectedNode.Tag as MyNode;
        if(node != null)
        {
          if (node.IsContained == true)
          {
            this._skinSmallButtonRemove.Enabled = true;
          }
          else
          {
            this._skinSmallButtonAdd.Enabled = true;
          }
        }
      }
    }

    /// <summary>
    /// Iterator run step by step by the dispatcher, yielding once per subkey of HKEY_CLASSES_ROOT
    /// so a long registry walk is split into small steps.
    /// </summary>
    private System.Collections.IEnumerable FillListTask()
    {
      int height = 0;
      using (RegistryKey classes_root = Registry.ClassesRoot)
      {
        string[] sub_keys = classes_root.GetSubKeyNames();
 
        if (sub_keys != null)
        {
          // Rows are cleared first, so each pass replaces the list rather than adding to it.
          this._treeModel.Nodes.Clear();
          
          // Find all extensions.
          foreach (string extension in sub_keys)
          {
            // Only subkeys that start with a dot are file extensions; class keys such as program
            // identifiers are skipped but still cost one step.
            if (extension.StartsWith ("."))
            {
              using (RegistryKey extension_info = classes_root.OpenSubKey (extension))
              {
                if (extension_info == null)
                  continue;

                object classKeyName = extension_info.GetValue (string.Empty);
                object mimeType = extension_info.GetValue ("Content Type");

                if (classKeyName != null)
                {
                  using (RegistryKey class_key = classes_root.OpenSubKey (classKeyName.ToString ()))
                  {
                    if (class_key != null)
                    {
                      using (RegistryKey defaultIcon = class_key.OpenSubKey ("DefaultIcon"))
                      {
                        if (defaultIcon != null)
                        {
                          object iconPath = defaultIcon.GetValue (string.Empty);
                        }
                      }
                    }
                  }
                }

                Image icon = null;
                // Icon lookup failures are swallowed, and the row is still added with a null icon.
                try {
                  IconExtractor ext = new IconExtractor(extension);
                  icon = ext.FileIcon;
                  if (icon != null && icon.Height > height)
                    height = icon.Height;
                } 
                catch {}

                // The "Content Type" value fills the application type column, or an empty string
                // if it is absent. The ShellNew check is done once per row here.
                this._treeModel.Nodes.Add(new MyNode (extension, mimeType == null ? string.Empty : mimeType.ToString(), this.GetShellNewValueFromFileType(extension), icon));
              }
            }
            // Placed outside the dot check, so every subkey, whether extension or not, ends one
            // step.
            yield return null;
          }
        }
      }
    }
  
    /// <summary>
    /// Checks the contents of the specific extension is still containing the "ShellNew" value.
    /// </summary>
    /// <param name="ext">Is the selected extension which have to be checked.</param>
    /// <returns>Returns with "true" if "ShellNew" is existing.</returns>
    private bool GetShellNewValueFromFileType(string ext)
    {
      if (string.IsNullOrEmpty(ext))
      {
        return false;
      }
      
      // Only the presence of the subkey counts, not its values. For ".txt" it opens
      // ".txt\ShellNew".
      using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(ext + "\\ShellNew"))
      {
        if(key != null)
        {
          return true;
        }
        return false;
      }
    }
    
    
    /// <summary>
    /// Removes the entry from the context menu for the specified extension.
    /// </summary>
    /// <param name="extension">The extension for which the entry should be removed.</param>
    private void RemoveEntry(string extension)
    {
      // An empty string is rejected the same way as null.
      if (string.IsNullOrEmpty(extension))
      {
        throw new ArgumentNullException("extension");
      }
      
      using (RegistryKey registryKey = Registry.ClassesRoot.OpenSubKey (extension, true))
      {
        if (registryKey != null)
        {
          try
          {
            // Any error from the delete is swallowed, so the list is refilled either way.
            registryKey.DeleteSubKey ("ShellNew");
          }
          catch {}
          
          registryKey.Flush ();
          
          // The old pass is disposed before the new one is queued, so rows from two passes are
          // never mixed.
          this._fillMachine.Dispose ();
          this._dispatcher.AddCyclic (this._fillMachine = new Machine(this.FillListTask ()));
        }
      }
    }
  
    /// <summary>
    /// Adds an entry to the context menu for the specified extension.
    /// </summary>
    /// <param name="extension">The extension for which the entry should be added.</param>
    private void AddEntry(string extension)
    {
      if (string.IsNullOrEmpty(extension))
      {
        throw new ArgumentNullException("extension");
      }
      
      using (RegistryKey registryKey = Registry.ClassesRoot.OpenSubKey (extension, true))
      {
        if (registryKey != null)
        {
          try
          {
            // Creates ShellNew, or opens it if it exists, and writes an empty FileName string
            // value.
            using (RegistryKey shellNewKey = registryKey.CreateSubKey("ShellNew")) {
              shellNewKey.SetValue ("FileName", string.Empty, RegistryValueKind.String);
            }  
          }
          catch {}
          
          registryKey.Flush ();
          
          // Restarts filling so the edited row shows its new state and the buttons can be
          // re-evaluated on the next selection.
          this._fillMachine.Dispose ();
          this._dispatcher.AddCyclic (this._fillMachine = new Machine(this.FillListTask ()));
        }
      }
    }

    #endregion
  }
}
