/*
 * Shows each ready fixed drive in a tree and lets the user choose, per drive, a user-defined page
 * file size, a system-managed size or no page file, or hand all drives to automatic management.
 * The constructor reads the existing entries into _list through Win32_Pagefile and sets the
 * all-drives checkbox from whether any were found; Fill then builds one MyNode per drive, reusing
 * the matching entry from _list. Selecting a node loads its PagefileInfo into the radio buttons
 * and up-downs, and their change handlers write back into whichever node is selected at that
 * moment. The apply button gathers the nodes' PagefileInfo objects, stores them as the new _list,
 * passes them to SetPropertyValues and rebuilds the tree.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.IO;
using System.Management;
using ExtendedControls;
using ExtendedControls.Tree;
using ExtendedControls.Tree.NodeControls;
using MxLanguage.Properties;

namespace MxPagefileManager
{
    /// <summary>
    /// Summary description for PagefileManager.
    /// </summary>
    public class MainForm : Form
    {
        private System.ComponentModel.IContainer components;
        private TableLayoutPanel _layout;
        private SkinSmallButton _cancelButton;
        private TreeViewAdv treeViewAdv1;
        private NodeIcon RootIcon;
        private NodeTextBox DriveRoot;
        private NodeTextBox VolumeLabel;
        private NodeTextBox SizeInfo;
        private SkinLabel _dialogTitleLabel;
        private SkinLabel _stepOneLabel;
        private SkinLabel _stepTwoLabel;
        private SkinSmallButton _useTheseSettingsButton;
        private SkinLabel _hintLabel;
        private SkinCheckbox _allDrivesAutomaticCheckBox;
        private SkinRadioButton _userDefinedSizeRadioButton;
        private SkinRadioButton _systemDefinedSizeRadioButton;
        private SkinRadioButton _noPagefileRadioButton;
        private SkinLabel _driveSettingsLabel;
        private NumericUpDown _minSizeUpDown;
        private NumericUpDown _maxSizeUpDown;
        private SkinLabel _minSizeLabel;
        private SkinLabel _maxSizeLabel;
        private NodeTextBox FreeSpaceInfo;

        /// <summary>
        /// Model behind the tree; its nodes are MyNode objects, each wrapping one PagefileInfo, and
        /// Fill clears and rebuilds them on every call.
        /// </summary>
        private TreeModel _treeModel = new ExtendedControls.Tree.TreeModel();
        /// <summary>
        /// Entries read in the constructor or last applied; Fill prefers these objects over fresh
        /// ones, so edits made to them outlive a rebuild of the tree.
        /// </summary>
        private ReadOnlyCollection<PagefileInfo> _list;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ExtendedControls.Tree.TreeColumn treeColumn1 = new ExtendedControls.Tree.TreeColumn();
            ExtendedControls.Tree.TreeColumn treeColumn2 = new ExtendedControls.Tree.TreeColumn();
            ExtendedControls.Tree.TreeColumn treeColumn3 = new ExtendedControls.Tree.TreeColumn();
            ExtendedControls.Tree.TreeColumn treeColumn4 = new ExtendedControls.Tree.TreeColumn();
            this._layout = new System.Windows.Forms.TableLayoutPanel();
            this._dialogTitleLabel = new ExtendedControls.SkinLabel();
            this._stepOneLabel = new ExtendedControls.SkinLabel();
            this._stepTwoLabel = new ExtendedControls.SkinLabel();
            this._hintLabel = new ExtendedControls.SkinLabel();
            this.treeViewAdv1 = new ExtendedControls.Tree.TreeViewAdv();
            this.RootIcon = new ExtendedControls.Tree.NodeControls.NodeIcon();
            this.DriveRoot = new ExtendedControls.Tree.NodeControls.NodeTextBox();
            this.VolumeLabel = new ExtendedControls.Tree.NodeControls.NodeTextBox();
            this.SizeInfo = new ExtendedControls.Tree.NodeControls.NodeTextBox();
            this.FreeSpaceInfo = new ExtendedControls.Tree.NodeControls.NodeTextBox();
            this._allDrivesAutomaticCheckBox = new ExtendedControls.SkinCheckbox();
            this._userDefinedSizeRadioButton = new ExtendedControls.SkinRadioButton();
            this._systemDefinedSizeRadioButton = new ExtendedControls.SkinRadioButton();
            this._noPagefileRadioButton = new ExtendedControls.SkinRadioButton();
            this._driveSettingsLabel = new ExtendedControls.SkinLabel();
            this._maxSizeUpDown = new System.Windows.Forms.NumericUpDown();
            this._minSizeUpDown = new System.Windows.Forms.NumericUpDown();
            this._cancelButton = new ExtendedControls.SkinSmallButton();
            this._useTheseSettingsButton = new ExtendedControls.SkinSmallButton();
            this._minSizeLabel = new ExtendedControls.SkinLabel();
            this._maxSizeLabel = new ExtendedControls.SkinLabel();
            this._layout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._maxSizeUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._minSizeUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // _layout
            // 
            this._layout.ColumnCount = 5;
            this._layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 180F));
            this._layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 65F));
            this._layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this._layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this._layout.Controls.Add(this._dialogTitleLabel, 0, 0);
            this._layout.Controls.Add(this._stepOneLabel, 0, 1);
            this._layout.Controls.Add(this._stepTwoLabel, 0, 2);
            this._layout.Controls.Add(this._hintLabel, 0, 3);
            this._layout.Controls.Add(this.treeViewAdv1, 0, 5);
            this._layout.Controls.Add(this._allDrivesAutomaticCheckBox, 0, 4);
            this._layout.Controls.Add(this._userDefinedSizeRadioButton, 2, 6);
            this._layout.Controls.Add(this._systemDefinedSizeRadioButton, 2, 9);
            this._layout.Controls.Add(this._noPagefileRadioButton, 2, 10);
            this._layout.Controls.Add(this._driveSettingsLabel, 2, 5);
            this._layout.Controls.Add(this._maxSizeUpDown, 4, 8);
            this._layout.Controls.Add(this._minSizeUpDown, 4, 7);
            this._layout.Controls.Add(this._cancelButton, 3, 12);
            this._layout.Controls.Add(this._useTheseSettingsButton, 0, 12);
            this._layout.Controls.Add(this._minSizeLabel, 2, 7);
            this._layout.Controls.Add(this._maxSizeLabel, 2, 8);
            this._layout.Dock = System.Windows.Forms.DockStyle.Fill;
            this._layout.Location = new System.Drawing.Point(10, 10);
            this._layout.Margin = new System.Windows.Forms.Padding(0);
            this._layout.Name = "_layout";
            this._layout.RowCount = 13;
            this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this._layout.Size = new System.Drawing.Size(664, 592);
            this._layout.TabIndex = 0;
            // 
            // _dialogTitleLabel
            // 
            this._dialogTitleLabel.AutoSize = true;
            this._layout.SetColumnSpan(this._dialogTitleLabel, 5);
            this._dialogTitleLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._dialogTitleLabel.Font = new System.Drawing.Font("Belrinor Corpid", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._dialogTitleLabel.Location = new System.Drawing.Point(3, 3);
            this._dialogTitleLabel.Margin = new System.Windows.Forms.Padding(3);
            this._dialogTitleLabel.Name = "_dialogTitleLabel";
            this._dialogTitleLabel.Size = new System.Drawing.Size(658, 24);
            this._dialogTitleLabel.TabIndex = 4;
            this._dialogTitleLabel.Text = "Virtueller Arbeitsspeicher";
            // 
            // _stepOneLabel
            // 
            this._stepOneLabel.AutoSize = true;
            this._layout.SetColumnSpan(this._stepOneLabel, 5);
            this._stepOneLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._stepOneLabel.Font = new System.Drawing.Font("Belrinor Corpid", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._stepOneLabel.Location = new System.Drawing.Point(3, 33);
            this._stepOneLabel.Margin = new System.Windows.Forms.Padding(3);
            this._stepOneLabel.Name = "_stepOneLabel";
            this._stepOneLabel.Size = new System.Drawing.Size(658, 44);
            this._stepOneLabel.TabIndex = 5;
            this._stepOneLabel.Text = "1.) Wählen Sie in der nachfolgenden Liste ein Laufwerk, für das Sie die Einstellun" +
    "gen der Auslagerungsdatei ändern wollen.";
            // 
            // _stepTwoLabel
            // 
            this._stepTwoLabel.AutoSize = true;
            this._layout.SetColumnSpan(this._stepTwoLabel, 5);
            this._stepTwoLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._stepTwoLabel.Font = new System.Drawing.Font("Belrinor Corpid", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._stepTwoLabel.Location = new System.Drawing.Point(3, 83);
            this._stepTwoLabel.Margin = new System.Windows.Forms.Padding(3);
            this._stepTwoLabel.Name = "_stepTwoLabel";
            this._stepTwoLabel.Size = new System.Drawing.Size(658, 44);
            this._stepTwoLabel.TabIndex = 6;
            this._stepTwoLabel.Text = "2.) Klicken Sie anschließend auf \"Einstellungen übernehmen\" und starten Sie Ihr S" +
    "ystem neu, um die Einstellungen anzuwenden.";
            // 
            // _hintLabel
            // 
            this._hintLabel.AutoSize = true;
            this._layout.SetColumnSpan(this._hintLabel, 5);
            this._hintLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._hintLabel.Font = new System.Drawing.Font("Belrinor Corpid", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._hintLabel.Location = new System.Drawing.Point(3, 133);
            this._hintLabel.Margin = new System.Windows.Forms.Padding(3);
            this._hintLabel.Name = "_hintLabel";
            this._hintLabel.Size = new System.Drawing.Size(658, 44);
            this._hintLabel.TabIndex = 8;
            this._hintLabel.Text = "Hinweis: Bitte beachten Sie, dass die neuen Einstellungen erst nach dem Neustart " +
    "des Betriebssystems wirksam werden.";
            // 
            // treeViewAdv1
            // 
            this.treeViewAdv1.BackColor = System.Drawing.SystemColors.Window;
            treeColumn1.Header = "";
            treeColumn2.Header = "";
            treeColumn3.Header = "";
            treeColumn4.Header = "";
            this.treeViewAdv1.Columns.Add(treeColumn1);
            this.treeViewAdv1.Columns.Add(treeColumn2);
            this.treeViewAdv1.Columns.Add(treeColumn3);
            this.treeViewAdv1.Columns.Add(treeColumn4);
            this._layout.SetColumnSpan(this.treeViewAdv1, 2);
            this.treeViewAdv1.Cursor = System.Windows.Forms.Cursors.Default;
            this.treeViewAdv1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewAdv1.DragDropMarkColor = System.Drawing.Color.Black;
            this.treeViewAdv1.FullRowSelect = true;
            this.treeViewAdv1.LineColor = System.Drawing.SystemColors.ControlDark;
            this.treeViewAdv1.Location = new System.Drawing.Point(3, 218);
            this.treeViewAdv1.Model = null;
            this.treeViewAdv1.Name = "treeViewAdv1";
            this.treeViewAdv1.NodeControls.Add(this.RootIcon);
            this.treeViewAdv1.NodeControls.Add(this.DriveRoot);
            this.treeViewAdv1.NodeControls.Add(this.VolumeLabel);
            this.treeViewAdv1.NodeControls.Add(this.SizeInfo);
            this.treeViewAdv1.NodeControls.Add(this.FreeSpaceInfo);
            this.treeViewAdv1.RowHeight = 32;
            this._layout.SetRowSpan(this.treeViewAdv1, 7);
            this.treeViewAdv1.SelectedNode = null;
            this.treeViewAdv1.Size = new System.Drawing.Size(443, 341);
            this.treeViewAdv1.TabIndex = 3;
            this.treeViewAdv1.Text = "treeViewAdv1";
            this.treeViewAdv1.UseColumns = true;
            this.treeViewAdv1.SelectionChanged += new System.EventHandler(this.treeViewAdv1_SelectionChanged);
            this.treeViewAdv1.Resize += new System.EventHandler(this.treeViewAdv1_Resize);
            // 
            // RootIcon
            // 
            this.RootIcon.DataPropertyName = "Icon";
            // 
            // DriveRoot
            // 
            this.DriveRoot.DataPropertyName = "Root";
            // 
            // VolumeLabel
            // 
            this.VolumeLabel.Column = 1;
            this.VolumeLabel.DataPropertyName = "VolumeLabel";
            // 
            // SizeInfo
            // 
            this.SizeInfo.Column = 2;
            this.SizeInfo.DataPropertyName = "SizeInfo";
            // 
            // FreeSpaceInfo
            // 
            this.FreeSpaceInfo.Column = 3;
            this.FreeSpaceInfo.DataPropertyName = "FreeVolumeSpace";
            this.FreeSpaceInfo.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // _allDrivesAutomaticCheckBox
            // 
            this._layout.SetColumnSpan(this._allDrivesAutomaticCheckBox, 5);
            this._allDrivesAutomaticCheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._allDrivesAutomaticCheckBox.Font = new System.Drawing.Font("Belrinor Corpid", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._allDrivesAutomaticCheckBox.Location = new System.Drawing.Point(3, 183);
            this._allDrivesAutomaticCheckBox.Name = "_allDrivesAutomaticCheckBox";
            this._allDrivesAutomaticCheckBox.Size = new System.Drawing.Size(658, 29);
            this._allDrivesAutomaticCheckBox.TabIndex = 9;
            this._allDrivesAutomaticCheckBox.Text = "Virtuellen Speicher für alle Laufwerke von Windows automatisch verwalten lassen";
            this._allDrivesAutomaticCheckBox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this._allDrivesAutomaticCheckBox.UseVisualStyleBackColor = true;
            this._allDrivesAutomaticCheckBox.CheckedChanged += new System.EventHandler(this._allDrivesAutomaticCheckBox_CheckedChanged);
            // 
            // _userDefinedSizeRadioButton
            // 
            this._layout.SetColumnSpan(this._userDefinedSizeRadioButton, 3);
            this._userDefinedSizeRadioButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this._userDefinedSizeRadioButton.Font = new System.Drawing.Font("Belrinor Corpid", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._userDefinedSizeRadioButton.Location = new System.Drawing.Point(449, 245);
            this._userDefinedSizeRadioButton.Margin = new System.Windows.Forms.Padding(0);
            this._userDefinedSizeRadioButton.Name = "_userDefinedSizeRadioButton";
            this._userDefinedSizeRadioButton.Size = new System.Drawing.Size(215, 30);
            this._userDefinedSizeRadioButton.TabIndex = 10;
            this._userDefinedSizeRadioButton.TabStop = true;
            this._userDefinedSizeRadioButton.Text = "Benutzerdefinierte Größe:";
            this._userDefinedSizeRadioButton.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this._userDefinedSizeRadioButton.UseVisualStyleBackColor = true;
            this._userDefinedSizeRadioButton.CheckedChanged += new System.EventHandler(this._userDefinedSizeButton_CheckedChanged);
            // 
            // _systemDefinedSizeRadioButton
            // 
            this._layout.SetColumnSpan(this._systemDefinedSizeRadioButton, 3);
            this._systemDefinedSizeRadioButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this._systemDefinedSizeRadioButton.Font = new System.Drawing.Font("Belrinor Corpid", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._systemDefinedSizeRadioButton.Location = new System.Drawing.Point(449, 335);
            this._systemDefinedSizeRadioButton.Margin = new System.Windows.Forms.Padding(0);
            this._systemDefinedSizeRadioButton.Name = "_systemDefinedSizeRadioButton";
            this._systemDefinedSizeRadioButton.Size = new System.Drawing.Size(215, 35);
            this._systemDefinedSizeRadioButton.TabIndex = 11;
            this._systemDefinedSizeRadioButton.TabStop = true;
            this._systemDefinedSizeRadioButton.Text = "Größe wird vom System verwaltet";
            this._systemDefinedSizeRadioButton.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this._systemDefinedSizeRadioButton.UseVisualStyleBackColor = true;
            this._systemDefinedSizeRadioButton.CheckedChanged += new System.EventHandler(this._systemDefinedSizeRadioButton_CheckedChanged);
            // 
            // _noPagefileRadioButton
            // 
            this._layout.SetColumnSpan(this._noPagefileRadioButton, 3);
            this._noPagefileRadioButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this._noPagefileRadioButton.Font = new System.Drawing.Font("Belrinor Corpid", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._noPagefileRadioButton.Location = new System.Drawing.Point(449, 370);
            this._noPagefileRadioButton.Margin = new System.Windows.Forms.Padding(0);
            this._noPagefileRadioButton.Name = "_noPagefileRadioButton";
            this._noPagefileRadioButton.Size = new System.Drawing.Size(215, 35);
            this._noPagefileRadioButton.TabIndex = 12;
            this._noPagefileRadioButton.TabStop = true;
            this._noPagefileRadioButton.Text = "Keine Auslagerungsdatei";
            this._noPagefileRadioButton.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this._noPagefileRadioButton.UseVisualStyleBackColor = true;
            this._noPagefileRadioButton.CheckedChanged += new System.EventHandler(this._noPagefileRadioButton_CheckedChanged);
            // 
            // _driveSettingsLabel
            // 
            this._driveSettingsLabel.AutoSize = true;
            this._layout.SetColumnSpan(this._driveSettingsLabel, 3);
            this._driveSettingsLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._driveSettingsLabel.Font = new System.Drawing.Font("Belrinor Corpid", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._driveSettingsLabel.Location = new System.Drawing.Point(452, 218);
            this._driveSettingsLabel.Margin = new System.Windows.Forms.Padding(3);
            this._driveSettingsLabel.Name = "_driveSettingsLabel";
            this._driveSettingsLabel.Size = new System.Drawing.Size(209, 24);
            this._driveSettingsLabel.TabIndex = 13;
            this._driveSettingsLabel.Text = "Einstellungen für das Laufwerk:";
            // 
            // _maxSizeUpDown
            // 
            this._maxSizeUpDown.Dock = System.Windows.Forms.DockStyle.Fill;
            this._maxSizeUpDown.Location = new System.Drawing.Point(587, 308);
            this._maxSizeUpDown.Minimum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this._maxSizeUpDown.Name = "_maxSizeUpDown";
            this._maxSizeUpDown.Size = new System.Drawing.Size(74, 23);
            this._maxSizeUpDown.TabIndex = 15;
            this._maxSizeUpDown.Value = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this._maxSizeUpDown.ValueChanged += new System.EventHandler(this.numericUpDown2_ValueChanged);
            // 
            // _minSizeUpDown
            // 
            this._minSizeUpDown.Dock = System.Windows.Forms.DockStyle.Fill;
            this._minSizeUpDown.Location = new System.Drawing.Point(587, 278);
            this._minSizeUpDown.Minimum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this._minSizeUpDown.Name = "_minSizeUpDown";
            this._minSizeUpDown.Size = new System.Drawing.Size(74, 23);
            this._minSizeUpDown.TabIndex = 14;
            this._minSizeUpDown.Value = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this._minSizeUpDown.ValueChanged += new System.EventHandler(this.numericUpDown1_ValueChanged);
            // 
            // _cancelButton
            // 
            this._layout.SetColumnSpan(this._cancelButton, 2);
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this._cancelButton.Font = new System.Drawing.Font("Belrinor Corpid", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._cancelButton.Location = new System.Drawing.Point(517, 565);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(144, 24);
            this._cancelButton.TabIndex = 2;
            this._cancelButton.Text = "Abbrechen";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            // 
            // _useTheseSettingsButton
            // 
            this._useTheseSettingsButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this._useTheseSettingsButton.Font = new System.Drawing.Font("Belrinor Corpid", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._useTheseSettingsButton.Location = new System.Drawing.Point(3, 565);
            this._useTheseSettingsButton.Name = "_useTheseSettingsButton";
            this._useTheseSettingsButton.Size = new System.Drawing.Size(174, 24);
            this._useTheseSettingsButton.TabIndex = 7;
            this._useTheseSettingsButton.Text = "Einstellungen übernehmen";
            this._useTheseSettingsButton.UseVisualStyleBackColor = true;
            this._useTheseSettingsButton.Click += new System.EventHandler(this._useTheseSettingsButton_Click);
            // 
            // _minSizeLabel
            // 
            this._layout.SetColumnSpan(this._minSizeLabel, 2);
            this._minSizeLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._minSizeLabel.Font = new System.Drawing.Font("Belrinor Corpid", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._minSizeLabel.Location = new System.Drawing.Point(452, 278);
            this._minSizeLabel.Margin = new System.Windows.Forms.Padding(3);
            this._minSizeLabel.Name = "_minSizeLabel";
            this._minSizeLabel.Size = new System.Drawing.Size(129, 24);
            this._minSizeLabel.TabIndex = 16;
            this._minSizeLabel.Text = "Minimale Größe:";
            this._minSizeLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // _maxSizeLabel
            // 
            this._layout.SetColumnSpan(this._maxSizeLabel, 2);
            this._maxSizeLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._maxSizeLabel.Font = new System.Drawing.Font("Belrinor Corpid", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this._maxSizeLabel.Location = new System.Drawing.Point(452, 308);
            this._maxSizeLabel.Margin = new System.Windows.Forms.Padding(3);
            this._maxSizeLabel.Name = "_maxSizeLabel";
            this._maxSizeLabel.Size = new System.Drawing.Size(129, 24);
            this._maxSizeLabel.TabIndex = 17;
            this._maxSizeLabel.Text = "Maximale Größe:";
            this._maxSizeLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(684, 612);
            this.Controls.Add(this._layout);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.MinimumSize = new System.Drawing.Size(700, 550);
            this.Name = "MainForm";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.Text = "zallevio - Virtuellen Arbeitsspeicher verwalten";
            this._layout.ResumeLayout(false);
            this._layout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._maxSizeUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._minSizeUpDown)).EndInit();
            this.ResumeLayout(false);
        }

        #region Constructor

        /// <summary>
        /// InitializeComponent must run first because every later step touches its controls, and
        /// the model is attached before Fill adds nodes to it.
        /// </summary>
        public MainForm(System.Common.Core.Dispatcher dispatcher)
        {
            InitializeComponent();
            Icon = MxLanguage.Properties.Resources.PC_Check_Tuning;
            this.Text = MxLanguage.Properties.Resources.MxPagefileManagerText;

            treeViewAdv1.Model = _treeModel;

            SkinForm.ApplySkin(this);

            MxLanguage.Localizer.ApplyResources(this, typeof(MxLanguage.MxPagefileManager));

            // Sizes the columns once here instead of waiting for the first Resize event.
            treeViewAdv1_Resize(treeViewAdv1, EventArgs.Empty);

            // No drive is selected yet, so the per-drive options start disabled.
            SetEnabledPropertyOfManualOptionControls(false);

            Win32_Pagefile pageFiles = new Win32_Pagefile();

            // The delegate is evaluated each time it is called, so callers see the checkbox as it
            // is then, not as it was at construction.
            _list = pageFiles.GetPropertyValues(() => _allDrivesAutomaticCheckBox.Checked);
            // No entries read means the box is checked, otherwise unchecked; if this changes the
            // box's state, its CheckedChanged handler resets the listed nodes and calls Fill
            // before the Fill below.
            if (_list.Count == 0)
            {
                _allDrivesAutomaticCheckBox.CheckState = CheckState.Checked;
            }
            else
            {
                _allDrivesAutomaticCheckBox.CheckState = CheckState.Unchecked;
            }

            Fill();
        }

        /// <summary>
        /// Sets the localized column headers and rebuilds all nodes; a drive whose PagefileInfo is
        /// not in _list gets a new object, so edits made to such an object before this call are
        /// dropped.
        /// </summary>
        private void Fill()
        {
            // Only indexes 0 to 3 get a header; InitializeComponent creates exactly four columns.
            for (int index = 0; index < treeViewAdv1.Columns.Count; index++)
            {
                switch (index)
                {
                    case 0:
                        treeViewAdv1.Columns[index].Header = MxLanguage.Properties.Resources.StringDriveRoot;
                        break;
                    case 1:
                        treeViewAdv1.Columns[index].Header = MxLanguage.Properties.Resources.StringDriveLabel;
                        break;
                    case 2:
                        treeViewAdv1.Columns[index].Header = MxLanguage.Properties.Resources.StringSize;
                        break;
                    case 3:
                        treeViewAdv1.Columns[index].Header = MxLanguage.Properties.Resources.StringFreeSpace;
                        break;
                }
            }

            DriveInfo[] allDrives;
            PagefileInfo info;
            
            allDrives = DriveInfo.GetDrives();

            _treeModel.Nodes.Clear();

            foreach (DriveInfo drive in allDrives)
            {
                // Drives that are not ready or not fixed, such as removable or network drives, are
                // never listed.
                if (drive.IsReady && drive.DriveType == DriveType.Fixed)
                {
                    info = new PagefileInfo(drive, () => _allDrivesAutomaticCheckBox.Checked);
                    // Contains and IndexOf use PagefileInfo's equality, so a drive with an entry
                    // read at start or just applied shows that entry instead of the fresh one.
                    if (_list.Contains(info))
                    {
                        info = _list[_list.IndexOf(info)];
                    }
                    // The node keeps a reference to info, so handlers that change
                    // node.PageFileInfo change the same object that _list may hold.
                    _treeModel.Nodes.Add(new MyNode(info));
                }
            }
        }

        #endregion
        #region TreeView-Events
        /// <summary>
        /// The button also carries DialogResult.Cancel, so a modal caller sees Cancel.
        /// </summary>
        private void _cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Columns 0 and 3 get fixed widths and columns 1 and 2 share the rest, any odd pixel going
        /// to column 2. With a tree 443 pixels wide: width 422, used 190, column 1 gets (422 - 190)
        /// / 2 = 116, used 306, column 2 gets 422 - 306 = 116.
        /// </summary>
        private void treeViewAdv1_Resize(object sender, EventArgs e)
        {
            int width = treeViewAdv1.Width - 21;

            // A tree 21 pixels wide or narrower leaves the column widths as they were.
            if (width <= 0)
            {
                return;
            }

            int usedWidth = 0;
            // An assignment yields the assigned value, so each line sets a width and adds it to
            // usedWidth.
            usedWidth += treeViewAdv1.Columns[0].Width = 80;
            usedWidth += treeViewAdv1.Columns[3].Width = 110;
            usedWidth += treeViewAdv1.Columns[1].Width = (width - usedWidth) / 2;
            usedWidth += treeViewAdv1.Columns[2].Width = width - usedWidth;
        }

        /// <summary>
        /// Tags that are not MyNode, or no selection at all, disable the per-drive options.
        /// </summary>
        private void treeViewAdv1_SelectionChanged(object sender, EventArgs e)
        {
            if (treeViewAdv1.SelectedNode != null)
            {
                MyNode node = treeViewAdv1.SelectedNode.Tag as MyNode;
                if (node != null)
                {
                    SetEnabledPropertyOfManualOptionControlsForPagefileInfo(node.PageFileInfo);
                }
                else
                {
                    SetEnabledPropertyOfManualOptionControls(false);
                }
            }
            else
            {
                SetEnabledPropertyOfManualOptionControls(false);
            }
        }



        private void SetEnabledPropertyOfManualOptionControlsForPagefileInfo(PagefileInfo info)
        {
            // The three choices are open for any listed drive; only the up-downs depend on which
            // one is checked.
            _userDefinedSizeRadioButton.Enabled = true;
            _noPagefileRadioButton.Enabled = true;
            _systemDefinedSizeRadioButton.Enabled = true;

            // The sizes are read first: checking a radio button or setting an up-down writes the
            // up-downs' values into the selected drive's PagefileInfo.
            uint initialSize = info.InitialSize, maximumSize = info.MaximumSize;
            bool hasPageFile = info.HasPageFile;
            // Maximum is set before Value because NumericUpDown rejects a Value above its
            // Maximum, and for every case, as the user may switch to a user-defined size. FreeSpace
            // is in bytes and is turned into megabytes, so 10737418240 bytes gives 10240. Taking the
            // larger of that and the stored size keeps an existing size in range even when it
            // exceeds the free space.
            _minSizeUpDown.Maximum = Math.Max((decimal)(info.FreeSpace / 1024 / 1024), (decimal)initialSize);
            _maxSizeUpDown.Maximum = Math.Max((decimal)(info.FreeSpace / 1024 / 1024), (decimal)maximumSize);
            // A Maximum below an up-down's Value lowers that Value, and its ValueChanged handler
            // writes the lowered sizes into this drive, so what was read above is put back.
            info.HasPageFile = hasPageFile;
            info.InitialSize = initialSize;
            info.MaximumSize = maximumSize;

            // Checking a radio button runs its handler, which writes that choice into info. In the
            // user-defined case the Values are set after Checked, so the final writes from the
            // ValueChanged handlers leave the stored sizes in place.
            switch (info.GetManualSelectionCase())
            {
                case PagefileInfo.ManualSelectionCase.NoPagefile:
                    _noPagefileRadioButton.Checked = true;
                    break;
                case PagefileInfo.ManualSelectionCase.SystemDefinedValue:
                    _systemDefinedSizeRadioButton.Checked = true;
                    break;
                case PagefileInfo.ManualSelectionCase.UserDefinedValue:
                    _userDefinedSizeRadioButton.Checked = true;
                    _minSizeUpDown.Value = (decimal)initialSize;
                    _maxSizeUpDown.Value = (decimal)maximumSize;
                    break;
            }

            // The up-downs are usable only while the user-defined option is checked.
            SetEnabledPropertyOfUpDownControls(_userDefinedSizeRadioButton.Checked);
        }

        /// <summary>
        /// Used when no drive is selected or when the all-drives box changes; the up-downs follow
        /// the user-defined button's Checked state.
        /// </summary>
        private void SetEnabledPropertyOfManualOptionControls(bool enabled)
        {
            _userDefinedSizeRadioButton.Enabled = enabled;
            _noPagefileRadioButton.Enabled = enabled;
            _systemDefinedSizeRadioButton.Enabled = enabled;

            SetEnabledPropertyOfUpDownControls(_userDefinedSizeRadioButton.Checked);
        }


        private void SetEnabledPropertyOfUpDownControls(bool enabled)
        {
            _minSizeLabel.Enabled = enabled;
            _maxSizeLabel.Enabled = enabled;

            _minSizeUpDown.Enabled = enabled;
            _maxSizeUpDown.Enabled = enabled;
        }

        /// <summary>
        /// Resets every listed drive to HasPageFile true with sizes of 0 before Fill; objects that
        /// also sit in _list keep those values after the rebuild. While the box is checked the tree
        /// is disabled, and the manual options are enabled only if nodes are still selected.
        /// </summary>
        private void _allDrivesAutomaticCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            foreach (MyNode node in _treeModel.Nodes)
            {
                node.PageFileInfo.HasPageFile = true;
                node.PageFileInfo.InitialSize = 0;
                node.PageFileInfo.MaximumSize = 0;

                node.RefreshNode();
            }
            Fill();

            treeViewAdv1.Enabled = !_allDrivesAutomaticCheckBox.Checked;

            bool treeIsManaged = treeViewAdv1.SelectedNodes.Count > 0;

            SetEnabledPropertyOfManualOptionControls(treeIsManaged);
        }

        /// <summary>
        /// Keeps the maximum no lower than the minimum, for example raising a maximum of 256 to a
        /// new minimum of 512. That assignment runs numericUpDown2_ValueChanged, which then finds
        /// min equal to max and does not change min again. Both sizes are then written into the
        /// selected drive.
        /// </summary>
        private void numericUpDown1_ValueChanged(object sender, EventArgs e)
        {
            if (_maxSizeUpDown.Value < _minSizeUpDown.Value)
            {
                _maxSizeUpDown.Value = _minSizeUpDown.Value;
            }

            if (treeViewAdv1.SelectedNode != null)
            {
                MyNode node = treeViewAdv1.SelectedNode.Tag as MyNode;
                if (node != null)
                {
                    node.PageFileInfo.HasPageFile = true;

                    node.PageFileInfo.InitialSize = (uint)_minSizeUpDown.Value;
                    node.PageFileInfo.MaximumSize = (uint)_maxSizeUpDown.Value;

                    node.RefreshNode();
                }
            }
        }

        /// <summary>
        /// Mirror of numericUpDown1_ValueChanged: lowers the minimum to a new, smaller maximum,
        /// then writes both sizes into the selected drive.
        /// </summary>
        private void numericUpDown2_ValueChanged(object sender, EventArgs e)
        {
            if (_minSizeUpDown.Value > _maxSizeUpDown.Value)
            {
                _minSizeUpDown.Value = _maxSizeUpDown.Value;
            }

            if (treeViewAdv1.SelectedNode != null)
            {
                MyNode node = treeViewAdv1.SelectedNode.Tag as MyNode;
                if (node != null)
                {
                    node.PageFileInfo.HasPageFile = true;

                    node.PageFileInfo.InitialSize = (uint)_minSizeUpDown.Value;
                    node.PageFileInfo.MaximumSize = (uint)_maxSizeUpDown.Value;

                    node.RefreshNode();
                }
            }
        }

        /// <summary>
        /// Runs both when the button is checked and when it is unchecked; only the checked case
        /// writes the up-down values into the selected drive.
        /// </summary>
        private void _userDefinedSizeButton_CheckedChanged(object sender, EventArgs e)
        {
            SetEnabledPropertyOfUpDownControls(_userDefinedSizeRadioButton.Checked);

            if (_userDefinedSizeRadioButton.Checked)
            {
                if (treeViewAdv1.SelectedNode != null)
                {
                    MyNode node = treeViewAdv1.SelectedNode.Tag as MyNode;
                    if (node != null)
                    {
                        node.PageFileInfo.HasPageFile = true;
                        node.PageFileInfo.InitialSize = (uint)_minSizeUpDown.Value;
                        node.PageFileInfo.MaximumSize = (uint)_maxSizeUpDown.Value;
                        node.RefreshNode();
                    }
                }
            }
        }

        /// <summary>
        /// A system-managed size is stored as HasPageFile true with initial and maximum sizes of 0,
        /// as in the all-drives reset.
        /// </summary>
        private void _systemDefinedSizeRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            SetEnabledPropertyOfUpDownControls(_userDefinedSizeRadioButton.Checked);

            if (_systemDefinedSizeRadioButton.Checked)
            {
                if (treeViewAdv1.SelectedNode != null)
                {
                    MyNode node = treeViewAdv1.SelectedNode.Tag as MyNode;
                    if (node != null)
                    {
                        node.PageFileInfo.HasPageFile = true;
                        node.PageFileInfo.InitialSize = 0;
                        node.PageFileInfo.MaximumSize = 0;
                        node.RefreshNode();
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the system-managed case, this sets HasPageFile to false; the sizes are still
        /// zeroed.
        /// </summary>
        private void _noPagefileRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            SetEnabledPropertyOfUpDownControls(_userDefinedSizeRadioButton.Checked);

            if (_noPagefileRadioButton.Checked)
            {
                if (treeViewAdv1.SelectedNode != null)
                {
                    MyNode node = treeViewAdv1.SelectedNode.Tag as MyNode;
                    if (node != null)
                    {
                        node.PageFileInfo.HasPageFile = false;
                        node.PageFileInfo.InitialSize = 0;
                        node.PageFileInfo.MaximumSize = 0;
                        node.RefreshNode();
                    }
                }
            }
        }

        private void _useTheseSettingsButton_Click(object sender, EventArgs e)
        {
            // Every listed drive is saved, not only the changed ones. With all drives automatic none
            // is, and SetPropertyValues saves the empty list as no entries.
            List<PagefileInfo> infoList = new List<PagefileInfo>();
            foreach (MyNode node in _treeModel.Nodes)
            {
                if (!_allDrivesAutomaticCheckBox.Checked)
                    infoList.Add(node.PageFileInfo);
            }

            // The settings just applied are what Fill shows.
            _list = new ReadOnlyCollection<PagefileInfo>(infoList);
            Win32_Pagefile pageFiles = new Win32_Pagefile();
            // The entries are passed with a delegate that always returns false instead of one that
            // reads the checkbox.
            pageFiles.SetPropertyValues(_list, () => false);

            // Rebuilds the nodes from the new _list, so every listed drive now shows a
            // PagefileInfo object from the list that was just saved.
            Fill();
        }

        #endregion
    }
}
