namespace MxContentMenuManager
{
  partial class MainForm
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      ExtendedControls.Tree.TreeColumn treeColumnExtension = new ExtendedControls.Tree.TreeColumn();
      ExtendedControls.Tree.TreeColumn treeColumnApplicationType = new ExtendedControls.Tree.TreeColumn();
      ExtendedControls.Tree.TreeColumn treeColumnContextMenu = new ExtendedControls.Tree.TreeColumn();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
      this._layout = new System.Windows.Forms.TableLayoutPanel();
      this._skinSmallButtonAdd = new ExtendedControls.SkinSmallButton();
      this._skinSmallButtonCancel = new ExtendedControls.SkinSmallButton();
      this._labelFirst = new ExtendedControls.SkinLabel();
      this._list = new ExtendedControls.Tree.TreeViewAdv();
      this.nodeIcon = new ExtendedControls.Tree.NodeControls.NodeIcon();
      this.nodeTextBoxExtension = new ExtendedControls.Tree.NodeControls.NodeTextBox();
      this.nodeTextBoxApplicationType = new ExtendedControls.Tree.NodeControls.NodeTextBox();
      this.nodeTextBoxContextMenuState = new ExtendedControls.Tree.NodeControls.NodeTextBox();
      this._skinSmallButtonRemove = new ExtendedControls.SkinSmallButton();
      this._labelSecond = new ExtendedControls.SkinLabel();
      this._layout.SuspendLayout();
      this.SuspendLayout();
      // 
      // _layout
      // 
      this._layout.ColumnCount = 4;
      this._layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 200F));
      this._layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 200F));
      this._layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this._layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
      this._layout.Controls.Add(this._skinSmallButtonAdd, 1, 3);
      this._layout.Controls.Add(this._skinSmallButtonCancel, 3, 3);
      this._layout.Controls.Add(this._labelFirst, 0, 0);
      this._layout.Controls.Add(this._list, 0, 2);
      this._layout.Controls.Add(this._skinSmallButtonRemove, 0, 3);
      this._layout.Controls.Add(this._labelSecond, 0, 1);
      this._layout.Dock = System.Windows.Forms.DockStyle.Fill;
      this._layout.Location = new System.Drawing.Point(10, 10);
      this._layout.Name = "_layout";
      this._layout.RowCount = 4;
      this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
      this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
      this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
      this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this._layout.Size = new System.Drawing.Size(664, 407);
      this._layout.TabIndex = 1;
      // 
      // _skinSmallButtonAdd
      // 
      this._skinSmallButtonAdd.Dock = System.Windows.Forms.DockStyle.Fill;
      this._skinSmallButtonAdd.Enabled = false;
      this._skinSmallButtonAdd.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont.Name, 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this._skinSmallButtonAdd.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this._skinSmallButtonAdd.Location = new System.Drawing.Point(203, 380);
      this._skinSmallButtonAdd.Name = "_skinSmallButtonAdd";
      this._skinSmallButtonAdd.Size = new System.Drawing.Size(194, 24);
      this._skinSmallButtonAdd.TabIndex = 8;
      this._skinSmallButtonAdd.Text = "In Kontextmenü einfügen";
      this._skinSmallButtonAdd.UseVisualStyleBackColor = true;
      this._skinSmallButtonAdd.Click += new System.EventHandler(this.skinSmallButtonAdd_Click);
      // 
      // _skinSmallButtonCancel
      // 
      this._skinSmallButtonCancel.Dock = System.Windows.Forms.DockStyle.Fill;
      this._skinSmallButtonCancel.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont.Name, 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this._skinSmallButtonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this._skinSmallButtonCancel.Location = new System.Drawing.Point(567, 380);
      this._skinSmallButtonCancel.Name = "_skinSmallButtonCancel";
      this._skinSmallButtonCancel.Size = new System.Drawing.Size(94, 24);
      this._skinSmallButtonCancel.TabIndex = 7;
      this._skinSmallButtonCancel.Text = "Abbrechen";
      this._skinSmallButtonCancel.UseVisualStyleBackColor = true;
      this._skinSmallButtonCancel.Click += new System.EventHandler(this._skinSmallButtonCancel_Click);
      // 
      // _labelFirst
      // 
      this._layout.SetColumnSpan(this._labelFirst, 4);
      this._labelFirst.Dock = System.Windows.Forms.DockStyle.Fill;
      this._labelFirst.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont.Name, 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this._labelFirst.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this._labelFirst.Location = new System.Drawing.Point(3, 3);
      this._labelFirst.Margin = new System.Windows.Forms.Padding(3);
      this._labelFirst.Name = "_labelFirst";
      this._labelFirst.Padding = new System.Windows.Forms.Padding(5);
      this._labelFirst.Size = new System.Drawing.Size(658, 44);
      this._labelFirst.TabIndex = 0;
      this._labelFirst.Text = "1.) Wählen Sie in der unteren Liste den gewünschten Dateityp, der im Kontextmenü (rechte Maustaste) unter \"Neu\" hinzugefügt oder entfernt werden soll.";
      // 
      // _list
      // 
      this._list.BackColor = System.Drawing.SystemColors.Window;
      treeColumnExtension.Header = "Dateiendung";
      treeColumnApplicationType.Header = "Typ der Anwendung";
      treeColumnContextMenu.Header = "Kontextmenü";
      this._list.Columns.Add(treeColumnExtension);
      this._list.Columns.Add(treeColumnApplicationType);
      this._list.Columns.Add(treeColumnContextMenu);
      this._layout.SetColumnSpan(this._list, 4);
      this._list.Cursor = System.Windows.Forms.Cursors.Default;
      this._list.Dock = System.Windows.Forms.DockStyle.Fill;
      this._list.DragDropMarkColor = System.Drawing.Color.Black;
      this._list.FullRowSelect = true;
      this._list.Indent = 0;
      this._list.LineColor = System.Drawing.SystemColors.ControlDark;
      this._list.Location = new System.Drawing.Point(3, 103);
      this._list.Model = null;
      this._list.Name = "_list";
      this._list.NodeControls.Add(this.nodeIcon);
      this._list.NodeControls.Add(this.nodeTextBoxExtension);
      this._list.NodeControls.Add(this.nodeTextBoxApplicationType);
      this._list.NodeControls.Add(this.nodeTextBoxContextMenuState);
      this._list.RowHeight = 32;
      this._list.SelectedNode = null;
      this._list.ShowLines = false;
      this._list.Size = new System.Drawing.Size(658, 271);
      this._list.TabIndex = 4;
      this._list.Text = "_list";
      this._list.UseColumns = true;
      this._list.SelectionChanged += new System.EventHandler(this._list_SelectionChanged);
      this._list.Resize += new System.EventHandler(this._list_Resize);
      // 
      // nodeIcon
      // 
      this.nodeIcon.DataPropertyName = "Icon";
      // 
      // nodeTextBoxExtension
      // 
      this.nodeTextBoxExtension.DataPropertyName = "Extension";
      // 
      // nodeTextBoxApplicationType
      // 
      this.nodeTextBoxApplicationType.Column = 1;
      this.nodeTextBoxApplicationType.DataPropertyName = "ApplicationType";
      // 
      // nodeTextBoxContextMenuState
      // 
      this.nodeTextBoxContextMenuState.Column = 2;
      this.nodeTextBoxContextMenuState.DataPropertyName = "ContextMenuState";
      // 
      // _skinSmallButtonRemove
      // 
      this._skinSmallButtonRemove.Dock = System.Windows.Forms.DockStyle.Fill;
      this._skinSmallButtonRemove.Enabled = false;
      this._skinSmallButtonRemove.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont.Name, 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this._skinSmallButtonRemove.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this._skinSmallButtonRemove.Location = new System.Drawing.Point(3, 380);
      this._skinSmallButtonRemove.Name = "_skinSmallButtonRemove";
      this._skinSmallButtonRemove.Size = new System.Drawing.Size(194, 24);
      this._skinSmallButtonRemove.TabIndex = 6;
      this._skinSmallButtonRemove.Text = "Aus Kontextmenü entfernen";
      this._skinSmallButtonRemove.UseVisualStyleBackColor = true;
      this._skinSmallButtonRemove.Click += new System.EventHandler(this._skinSmallButtonRemove_Click);
      // 
      // _labelSecond
      // 
      this._layout.SetColumnSpan(this._labelSecond, 4);
      this._labelSecond.Dock = System.Windows.Forms.DockStyle.Fill;
      this._labelSecond.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont.Name, 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this._labelSecond.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this._labelSecond.Location = new System.Drawing.Point(3, 53);
      this._labelSecond.Margin = new System.Windows.Forms.Padding(3);
      this._labelSecond.Name = "_labelSecond";
      this._labelSecond.Padding = new System.Windows.Forms.Padding(5);
      this._labelSecond.Size = new System.Drawing.Size(658, 44);
      this._labelSecond.TabIndex = 9;
      this._labelSecond.Text = resources.GetString("_labelSecond.Text");
      // 
      // MainForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(684, 427);
      this.Controls.Add(this._layout);
      this.MinimumSize = new System.Drawing.Size(600, 400);
      this.Name = "MainForm";
      this.Padding = new System.Windows.Forms.Padding(10);
      this.Text = "zallevio - Kontextmenü  \"Neu\" einstellen";
      this._layout.ResumeLayout(false);
      this.ResumeLayout(false);
      this.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont.Name, 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
    }
    
    #endregion

    private System.Windows.Forms.TableLayoutPanel _layout;
    private ExtendedControls.SkinSmallButton _skinSmallButtonCancel;
    private ExtendedControls.SkinLabel _labelFirst;
    private ExtendedControls.Tree.TreeViewAdv _list;
    private ExtendedControls.SkinSmallButton _skinSmallButtonRemove;
    private ExtendedControls.SkinSmallButton _skinSmallButtonAdd;
    private ExtendedControls.Tree.NodeControls.NodeIcon nodeIcon;
    private ExtendedControls.Tree.NodeControls.NodeTextBox nodeTextBoxExtension;
    private ExtendedControls.Tree.NodeControls.NodeTextBox nodeTextBoxApplicationType;
    private ExtendedControls.Tree.NodeControls.NodeTextBox nodeTextBoxContextMenuState;
    private ExtendedControls.SkinLabel _labelSecond;
  }
}
