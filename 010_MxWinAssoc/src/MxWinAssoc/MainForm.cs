/*
 * Lists the file extensions registered under the registry's classes root, each with its content
 * type, open command and icon, and lets the user open the Windows "Open with" dialog for the
 * selected extension. The work runs as iterator tasks wrapped in Machine objects and handed to the
 * Dispatcher. The constructor queues FillListTask, which fills the shared TreeModel a step at a
 * time. The action button queues OpenAsTask. Each row is a leaf MyNode, and its properties are
 * bound by name to the node controls set up in InitializeComponent.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Common.Core;
using Microsoft.Win32;
using System.Collections.Generic;
using ExtendedControls;
using ExtendedControls.Tree;
using System.Drawing;
using System.Diagnostics;
using ExtendedControls.Tree.NodeControls;
using MxLanguage.Properties;
using MxLanguage;

namespace MxWinAssoc
{
    public class MainForm : Form
    {
        /// <summary>
        /// Kept so the click handler can queue OpenAsTask on the same dispatcher that runs the
        /// list-filling task.
        /// </summary>
        private Dispatcher _dispatcher;
        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel _layout;
        private SkinLabel _labelFirst;
        private SkinLabel _labelSecond;
        private TreeViewAdv _list;
        private NodeTextBox nodeExtension;
        private NodeTextBox nodeType;
        private NodeTextBox nodeTarget;
        private SkinSmallButton _skinSmallButtonAction;
        private SkinSmallButton _skinSmallButtonCancel;
        private NodeIcon nodeIcon;
        /// <summary>
        /// Bound to _list in the constructor. FillListTask clears its Nodes and appends to them.
        /// </summary>
        private TreeModel _treeModel = new TreeModel();

        public MainForm(Dispatcher dispatcher)
        {
            InitializeComponent();

            // Sizes the columns once before any Resize event fires. This relies on
            // InitializeComponent having already added all three columns.
            _list_Resize(_list, EventArgs.Empty);
            _list.Model = _treeModel;
            this.Icon = Resources.PC_Check_Tuning;
            this.Text = Resources.MxWinAssocText;

            // Replaces the headers set in InitializeComponent with resource strings, matching each
            // index through the Columns enum.
            for(int i=0; i < this._list.Columns.Count; ++i) {
                switch(i) {
                    case (int)Columns.Extension:
                        this._list.Columns[i].Header = Resources.StringExtension;
                        break;
                    case (int)Columns.AppType:
                        this._list.Columns[i].Header = Resources.StringTypeOfApplication;
                        break;
                    case (int)Columns.AppTarget:
                        this._list.Columns[i].Header = Resources.StringTargetOfApplication;
                        break;
                    default:
                        break;
                }
            }
            
            ExtendedControls.SkinForm.ApplySkin(this);
            _dispatcher = dispatcher;
            Localizer.ApplyResources(this, typeof(MxLanguage.MxWinAssoc));

            // Queues the registry scan instead of running it here, so rows are added over later
            // dispatcher steps rather than inside the constructor.
            dispatcher.AddCyclic(new Machine(FillListTask(), MachineState.Running));
        }

        /// <summary>
        /// Indices into _list.Columns, in the order InitializeComponent adds the columns. Values 1
        /// and 2 match the Column settings of nodeType and nodeTarget.
        /// </summary>
        enum Columns 
        {
              Extension   =  0x0,
              AppType     =  0x1,
              AppTarget   =  0x2
        };


        private void _skinSmallButtonAction_Click(object sender, EventArgs e)
        {
            // Does nothing when no row is selected or when the selected row's tag is not a MyNode.
            // Otherwise the extension, such as ".txt", is passed on as the file name.
            if(this._list.SelectedNode != null) {
                MyNode node = this._list.SelectedNode.Tag as MyNode;

                if(node != null) {
                    this._dispatcher.AddCyclic(new Machine(OpenAsTask(node.Extension)));
                }
            }
        }

        private void _skinSmallButtonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void _list_Resize(object sender, EventArgs e)
        {
            // Subtracts a fixed 21 pixels, then gives the columns one, two and the remaining
            // sixths. Example: a width of 679 gives 658, so Extension = 658/6 = 109, AppType =
            // 1316/6 = 219, and AppTarget = 658 - 328 = 330.
            int completeWidth = this._list.Width - 21;

            // When the list is 21 pixels wide or less, the column widths are left unchanged.
            if(completeWidth > 0) {
                int currentSize = 0;

                for(int i = (int)Columns.Extension; i <= (int)Columns.AppTarget; ++i) {
                    TreeColumn col = this._list.Columns[i];

                    switch((Columns)i) {
                        case Columns.Extension:
                            { currentSize += col.Width = completeWidth / 6; }
                            break;

                        case Columns.AppType:
                            { currentSize += col.Width = 2 * completeWidth / 6; }
                            break;

                        case Columns.AppTarget:
                            { col.Width = completeWidth - currentSize; }
                            break;

                        default:
                            break;
                    } // switch
                }
            }
        }

        /// <summary>
        /// Walks the subkeys of the classes root and adds a row for each extension key that has a
        /// default value.
        /// </summary>
        IEnumerable FillListTask()
        {
            using(RegistryKey key = Registry.ClassesRoot) {
                string[] subkeyNames;
                int iconSizeMax = 0;

                // get list of fileextensions
                subkeyNames = key.GetSubKeyNames();
                if(subkeyNames != null) {
                    // Clearing first means a repeated run replaces the rows instead of duplicating
                    // them.
                    this._treeModel.Nodes.Clear();
                    
                    //Each FileExtension
                    foreach(string subkeyName in subkeyNames) {
                        String appTarget = null;

                        // Only names beginning with a dot, such as ".txt", are used. Other keys
                        // are skipped without yielding, so they cost no dispatcher step.
                        if(!subkeyName.StartsWith(".")) {
                            continue;
                        }

                        using(var appKey = key.OpenSubKey(subkeyName)) {
                            if(appKey == null) {
                                continue;
                            }
                            
                            //Get App-Type 
                            Object extApp = appKey.GetValue(string.Empty);
                            // Becomes the type column, or an empty string when the value is
                            // missing.
                            Object contentType = appKey.GetValue("Content Type");

                            // Extensions without a default value get no row. The default value
                            // names another key under the classes root; for example, ".txt" →
                            // "txtfile" leads to txtfile\shell\open\command, whose default value
                            // fills the target column.
                            if(extApp != null) {
                                // Get path to application target
                                using(var commandKey = key.OpenSubKey(extApp.ToString())) {
                                    if(commandKey != null) {
                                        // get Icon
                                        using(var iconKey = commandKey.OpenSubKey("DefaultIcon")) {
                                            if(iconKey != null) {
                                                String iconLocation;
                                                
                                                iconLocation = "" + iconKey.GetValue(string.Empty); 
                                            }
                                        }

                                        // Get commandKey
                                        using(var shApplication = commandKey.OpenSubKey(@"shell\open\command")) {
                                            if(shApplication != null) {
                                                // Concatenating with "" turns a missing (null) value
                                                // into an empty string.
                                                appTarget = "" + shApplication.GetValue("");
                                            }
                                        }
                                    }
                                }

                                // Any exception while extracting the icon leaves it null, and the
                                // row is still added without an image.
                                Image icon = null;
                                try {
                                    IconExtractor iconExtractor = new IconExtractor(subkeyName);
                                    icon = iconExtractor.FileIcon;
                                }
                                catch(Exception) {
                                }

                                // fix size with
                                if((icon != null) && (icon.Height > iconSizeMax)) {
                                    iconSizeMax = icon.Height;
                                }

                                // appTarget stays null when the linked key or its command key is
                                // absent, and then shows as empty.
                                _treeModel.Nodes.Add(new MyNode(subkeyName, contentType != null ? contentType.ToString() : string.Empty, appTarget != null ? appTarget.ToString() : string.Empty, icon));
                            } // if(extApp...
                        }
                        // One step per extension key that opened, whether or not a row was added.
                        yield return null;
                    } // foreach
                } // if
            }
        }

        /// <summary>
        /// Starts rundll32 with shell32's OpenAs_RunDLL entry and the extension. It then checks for
        /// exit every 125 ms, yielding between checks so the dispatcher is not blocked while the
        /// dialog is open. The process is disposed when the loop ends.
        /// </summary>
        IEnumerable OpenAsTask(string filename)
        {
            using(var process = new Process()) {
                ProcessStartInfo startInfo = new ProcessStartInfo("rundll32.exe", "shell32.dll,OpenAs_RunDLL " + filename);
                // Redirecting standard output requires UseShellExecute to be false.
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardOutput = true;

                process.StartInfo = startInfo;
                process.Start();

                while(!process.WaitForExit(125)) {
                    yield return null;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The column headers set here are overwritten by the constructor with resource strings.
        /// </summary>
        private void InitializeComponent()
        {
            TreeColumn columnExtension = new TreeColumn();
            TreeColumn columnType = new TreeColumn();
            TreeColumn columnTarget = new TreeColumn();
            this._layout = new TableLayoutPanel();
            this._skinSmallButtonCancel = new SkinSmallButton();
            this._labelSecond = new SkinLabel();
            this._labelFirst = new SkinLabel();
            this._list = new TreeViewAdv();
            this.nodeIcon = new NodeIcon();
            this.nodeExtension = new NodeTextBox();
            this.nodeType = new NodeTextBox();
            this.nodeTarget = new NodeTextBox();
            this._skinSmallButtonAction = new SkinSmallButton();
            this._layout.SuspendLayout();
            this.SuspendLayout();
            // 
            // _layout
            // 
            this._layout.ColumnCount = 3;
            this._layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 200F));
            this._layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this._layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
            this._layout.Controls.Add(this._skinSmallButtonCancel, 2, 3);
            this._layout.Controls.Add(this._labelSecond, 0, 1);
            this._layout.Controls.Add(this._labelFirst, 0, 0);
            this._layout.Controls.Add(this._list, 0, 2);
            this._layout.Controls.Add(this._skinSmallButtonAction, 0, 3);
            this._layout.Dock = DockStyle.Fill;
            this._layout.Location = new Point(10, 10);
            this._layout.Name = "_layout";
            this._layout.RowCount = 4;
            this._layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
            this._layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
            this._layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this._layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this._layout.Size = new Size(664, 442);
            this._layout.TabIndex = 0;
            // 
            // _skinSmallButtonCancel
            // 
            this._skinSmallButtonCancel.Dock = DockStyle.Fill;
            this._skinSmallButtonCancel.Font = new Font(SystemFonts.DefaultFont.Name, 11F, FontStyle.Regular, GraphicsUnit.Pixel);
            this._skinSmallButtonCancel.Location = new Point(567, 415);
            this._skinSmallButtonCancel.Name = "_skinSmallButtonCancel";
            this._skinSmallButtonCancel.Size = new Size(94, 24);
            this._skinSmallButtonCancel.TabIndex = 7;
            this._skinSmallButtonCancel.Text = "Abbrechen";
            this._skinSmallButtonCancel.UseVisualStyleBackColor = true;
            this._skinSmallButtonCancel.Click += new EventHandler(this._skinSmallButtonCancel_Click);
            // 
            // _labelSecond
            // 
            this._layout.SetColumnSpan(this._labelSecond, 3);
            this._labelSecond.Dock = DockStyle.Fill;
            this._labelSecond.Font = new Font(SystemFonts.DefaultFont.Name, 11F, FontStyle.Regular, GraphicsUnit.Pixel);
            this._labelSecond.Location = new Point(3, 53);
            this._labelSecond.Margin = new Padding(3);
            this._labelSecond.Name = "_labelSecond";
            this._labelSecond.Padding = new Padding(5);
            this._labelSecond.Size = new Size(658, 44);
            this._labelSecond.TabIndex = 1;
            this._labelSecond.Text = "2.) Klicken Sie anschließend auf \"Dateityp verknüpfen mit...\" und wählen Sie in der folgenden Auswahl das Programm, mit dem Sie diesen Dateityp künftig bei Doppelklick öffnen möchten.";
            // 
            // _labelFirst
            // 
            this._layout.SetColumnSpan(this._labelFirst, 3);
            this._labelFirst.Dock = DockStyle.Fill;
            this._labelFirst.Font = new Font(SystemFonts.DefaultFont.Name, 11F, FontStyle.Regular, GraphicsUnit.Pixel);
            this._labelFirst.Location = new Point(3, 3);
            this._labelFirst.Margin = new Padding(3);
            this._labelFirst.Name = "_labelFirst";
            this._labelFirst.Padding = new Padding(5);
            this._labelFirst.Size = new Size(658, 44);
            this._labelFirst.TabIndex = 0;
            this._labelFirst.Text = "1.) Wählen Sie in der nachfolgenden Liste einen Dateityp, den Sie einem Programm zuordnen wollen.";
            // 
            // _list
            // 
            this._list.BackColor = SystemColors.Window;
            columnExtension.Header = "Dateiendung";
            columnType.Header = "Typ der Anwendung";
            columnTarget.Header = "Zielort der Anwendung";
            this._list.Columns.Add(columnExtension);
            this._list.Columns.Add(columnType);
            this._list.Columns.Add(columnTarget);
            this._layout.SetColumnSpan(this._list, 3);
            this._list.Cursor = Cursors.Default;
            this._list.Dock = DockStyle.Fill;
            this._list.DragDropMarkColor = Color.Black;
            this._list.FullRowSelect = true;
            this._list.Indent = 0;
            this._list.LineColor = SystemColors.ControlDark;
            this._list.Location = new Point(3, 103);
            this._list.Model = null;
            this._list.Name = "_list";
            this._list.NodeControls.Add(this.nodeIcon);
            this._list.NodeControls.Add(this.nodeExtension);
            this._list.NodeControls.Add(this.nodeType);
            this._list.NodeControls.Add(this.nodeTarget);
            this._list.RowHeight = 32;
            this._list.SelectedNode = null;
            this._list.ShowLines = false;
            this._list.Size = new Size(658, 306);
            this._list.TabIndex = 4;
            this._list.Text = "_list";
            this._list.UseColumns = true;
            this._list.Resize += new EventHandler(this._list_Resize);
            // 
            // nodeIcon
            // 
            this.nodeIcon.DataPropertyName = "Icon";
            // 
            // nodeExtension
            // 
            this.nodeExtension.DataPropertyName = "Extension";
            // 
            // nodeType
            // 
            this.nodeType.Column = 1;
            this.nodeType.DataPropertyName = "ApplicationType";
            // 
            // nodeTarget
            // 
            this.nodeTarget.Column = 2;
            this.nodeTarget.DataPropertyName = "ApplicationTarget";
            // 
            // _skinSmallButtonAction
            // 
            this._skinSmallButtonAction.Dock = DockStyle.Fill;
            this._skinSmallButtonAction.Font = new Font(SystemFonts.DefaultFont.Name, 11F, FontStyle.Regular, GraphicsUnit.Pixel);
            this._skinSmallButtonAction.Location = new Point(3, 415);
            this._skinSmallButtonAction.Name = "_skinSmallButtonAction";
            this._skinSmallButtonAction.Size = new Size(194, 24);
            this._skinSmallButtonAction.TabIndex = 6;
            this._skinSmallButtonAction.Text = "Dateityp verknüpfen mit...";
            this._skinSmallButtonAction.UseVisualStyleBackColor = true;
            this._skinSmallButtonAction.Click += new EventHandler(this._skinSmallButtonAction_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(684, 462);
            this.Controls.Add(this._layout);
            this.MinimumSize = new Size(600, 400);
            this.Name = "MainForm";
            this.Padding = new Padding(10);
            this.Text = "zallevio - Dateizuordnungen einstellen";
            this._layout.ResumeLayout(false);
            this.ResumeLayout(false);
            this.Font = new Font(SystemFonts.DefaultFont.Name, 14F, FontStyle.Regular, GraphicsUnit.Pixel);
        }
    }
    /// <summary>
    /// One immutable list row. The property names must stay equal to the DataPropertyName strings
    /// in InitializeComponent, or the bound cells stay empty.
    /// </summary>
    class MyNode : Node
    {
        private string _extension;
        private string _type;
        private string _target;
        private Image _icon;

        public MyNode(string extension, string apptype, string apptarget, Image icon)
        {
            this._extension = extension;
            this._type = apptype;
            this._target = apptarget;
            this._icon = icon;
        }

        public string Extension
        {
            get { return _extension; }
        }

        public string ApplicationType
        {
            get { return _type; }
        }

        public string ApplicationTarget
        {
            get { return _target; }
        }
        public Image Icon
        {
            get { return _icon; }
        }
        /// <summary>
        /// Always a leaf, so the tree shows a flat list without expand markers.
        /// </summary>
        public override bool IsLeaf
        {
            get { return true; }
        }
    }

}
