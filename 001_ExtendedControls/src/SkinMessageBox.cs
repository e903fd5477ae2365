/*
 * Shows a skinned modal message box in place of the system one. A static Show creates the private
 * form, which picks which of five bottom-row buttons to show for the requested MessageBoxButtons,
 * chooses a system icon and grows the window when the text needs more height. Show then wraps the
 * form with SkinForm.ApplySkin and shows the wrapper modally. Each button closes the form, and in
 * YesNoCancel with the remember option two extra buttons also set a flag that Show reads back
 * after the dialog ends.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
namespace ExtendedControls
{
    public class SkinMessageBox : Form
    {
        /// <summary>
        /// Container created in InitializeComponent and released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private TableLayoutPanel _layout;
        private Label _labelImage;
        private Label _labelText;
        private SkinSmallButton _skinSmallButton5;
        private SkinSmallButton _skinSmallButton4;
        private SkinSmallButton _skinSmallButton3;
        private SkinSmallButton _skinSmallButton2;
        private SkinSmallButton _skinSmallButton1;

        /// <summary>
        /// Set only by the "All" and "None" buttons in remember mode, and read through Rememeber.
        /// </summary>
        private bool _remember;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Row 0 holds the icon label in column 0 and the text label spanning columns 1 to 4; row
        /// 1, a fixed 30 px, holds one button per 20% column. All buttons start hidden until the
        /// constructor shows the ones it needs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._layout = new System.Windows.Forms.TableLayoutPanel();
            this._skinSmallButton5 = new ExtendedControls.SkinSmallButton();
            this._skinSmallButton4 = new ExtendedControls.SkinSmallButton();
            this._skinSmallButton3 = new ExtendedControls.SkinSmallButton();
            this._skinSmallButton2 = new ExtendedControls.SkinSmallButton();
            this._labelImage = new System.Windows.Forms.Label();
            this._labelText = new System.Windows.Forms.Label();
            this._skinSmallButton1 = new ExtendedControls.SkinSmallButton();
            this._layout.SuspendLayout();
            this.SuspendLayout();
            // 
            // _layout
            // 
            this._layout.ColumnCount = 5;
            this._layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this._layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this._layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this._layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this._layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this._layout.Controls.Add(this._skinSmallButton5, 4, 1);
            this._layout.Controls.Add(this._skinSmallButton4, 3, 1);
            this._layout.Controls.Add(this._skinSmallButton3, 2, 1);
            this._layout.Controls.Add(this._skinSmallButton2, 1, 1);
            this._layout.Controls.Add(this._labelImage, 0, 0);
            this._layout.Controls.Add(this._labelText, 1, 0);
            this._layout.Controls.Add(this._skinSmallButton1, 0, 1);
            this._layout.Dock = System.Windows.Forms.DockStyle.Fill;
            this._layout.Location = new System.Drawing.Point(10, 10);
            this._layout.Margin = new System.Windows.Forms.Padding(0);
            this._layout.Name = "_layout";
            this._layout.RowCount = 2;
            this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this._layout.Size = new System.Drawing.Size(524, 102);
            this._layout.TabIndex = 0;
            // 
            // _skinSmallButton5
            // 
            this._skinSmallButton5.Dock = System.Windows.Forms.DockStyle.Fill;
            this._skinSmallButton5.Location = new System.Drawing.Point(419, 75);
            this._skinSmallButton5.Name = "_skinSmallButton5";
            this._skinSmallButton5.Size = new System.Drawing.Size(102, 24);
            this._skinSmallButton5.TabIndex = 6;
            this._skinSmallButton5.Text = "5";
            this._skinSmallButton5.UseVisualStyleBackColor = true;
            this._skinSmallButton5.Visible = false;
            this._skinSmallButton5.Click += new System.EventHandler(this._skinSmallButton_Click);
            // 
            // _skinSmallButton4
            // 
            this._skinSmallButton4.Dock = System.Windows.Forms.DockStyle.Fill;
            this._skinSmallButton4.Location = new System.Drawing.Point(315, 75);
            this._skinSmallButton4.Name = "_skinSmallButton4";
            this._skinSmallButton4.Size = new System.Drawing.Size(98, 24);
            this._skinSmallButton4.TabIndex = 5;
            this._skinSmallButton4.Text = "4";
            this._skinSmallButton4.UseVisualStyleBackColor = true;
            this._skinSmallButton4.Visible = false;
            this._skinSmallButton4.Click += new System.EventHandler(this._skinSmallButton_Click);
            // 
            // _skinSmallButton3
            // 
            this._skinSmallButton3.Dock = System.Windows.Forms.DockStyle.Fill;
            this._skinSmallButton3.Location = new System.Drawing.Point(211, 75);
            this._skinSmallButton3.Name = "_skinSmallButton3";
            this._skinSmallButton3.Size = new System.Drawing.Size(98, 24);
            this._skinSmallButton3.TabIndex = 4;
            this._skinSmallButton3.Text = "3";
            this._skinSmallButton3.UseVisualStyleBackColor = true;
            this._skinSmallButton3.Visible = false;
            this._skinSmallButton3.Click += new System.EventHandler(this._skinSmallButton_Click);
            // 
            // _skinSmallButton2
            // 
            this._skinSmallButton2.Dock = System.Windows.Forms.DockStyle.Fill;
            this._skinSmallButton2.Location = new System.Drawing.Point(107, 75);
            this._skinSmallButton2.Name = "_skinSmallButton2";
            this._skinSmallButton2.Size = new System.Drawing.Size(98, 24);
            this._skinSmallButton2.TabIndex = 3;
            this._skinSmallButton2.Text = "2";
            this._skinSmallButton2.UseVisualStyleBackColor = true;
            this._skinSmallButton2.Visible = false;
            this._skinSmallButton2.Click += new System.EventHandler(this._skinSmallButton_Click);
            // 
            // _labelImage
            // 
            this._labelImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this._labelImage.Location = new System.Drawing.Point(0, 0);
            this._labelImage.Margin = new System.Windows.Forms.Padding(0);
            this._labelImage.Name = "_labelImage";
            this._labelImage.Size = new System.Drawing.Size(104, 72);
            this._labelImage.TabIndex = 0;
            // 
            // _labelText
            // 
            this._layout.SetColumnSpan(this._labelText, 4);
            this._labelText.Dock = System.Windows.Forms.DockStyle.Fill;
            this._labelText.Location = new System.Drawing.Point(104, 0);
            this._labelText.Margin = new System.Windows.Forms.Padding(0);
            this._labelText.Name = "_labelText";
            this._labelText.Size = new System.Drawing.Size(420, 72);
            this._labelText.TabIndex = 1;
            this._labelText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _skinSmallButton1
            // 
            this._skinSmallButton1.Dock = System.Windows.Forms.DockStyle.Fill;
            this._skinSmallButton1.Location = new System.Drawing.Point(3, 75);
            this._skinSmallButton1.Name = "_skinSmallButton1";
            this._skinSmallButton1.Size = new System.Drawing.Size(98, 24);
            this._skinSmallButton1.TabIndex = 2;
            this._skinSmallButton1.Text = "1";
            this._skinSmallButton1.UseVisualStyleBackColor = true;
            this._skinSmallButton1.Visible = false;
            this._skinSmallButton1.Click += new System.EventHandler(this._skinSmallButton_Click);
            // 
            // SkinMessageBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ClientSize = new System.Drawing.Size(544, 122);
            this.Controls.Add(this._layout);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(550, 150);
            this.Name = "SkinMessageBox";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this._layout.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        /// <summary>
        /// An empty caption makes the constructor fall back to the entry assembly name; the
        /// remember output is discarded.
        /// </summary>
        public static DialogResult Show(ILanguage language, string text)
        {
            bool remeber;
            return Show(language, text, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, false, out remeber);
        }

        public static DialogResult Show(ILanguage language, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            bool remeber;
            return Show(language, text, caption, buttons, icon, false, out remeber);
        }

        /// <summary>
        /// rememberOption only changes the layout for YesNoCancel; for other button sets remeber
        /// stays false unless a clicked button sets it.
        /// </summary>
        public static DialogResult Show(ILanguage language, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, bool rememberOption, out bool remeber)
        {
            DialogResult result = DialogResult.None;
            using (SkinMessageBox messageBox = new SkinMessageBox(language, text, caption, buttons, icon, rememberOption))
            {
                using (SkinForm form = SkinForm.ApplySkin(messageBox))
                {
                    result = form.ShowDialog();
                    // Read here, while the message box still exists, before the using blocks
                    // dispose it.
                    remeber = messageBox.Rememeber;
                }
            }

            return result;
        }

        private SkinMessageBox(ILanguage language, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, bool rememberOption)
            : this()
        {
            // A null or empty caption uses the entry assembly's name as the window title.
            this.Text = string.IsNullOrEmpty(caption) ? Assembly.GetEntryAssembly().GetName().Name : caption;

            _labelText.Text = text;
            using (Graphics graphics = _labelText.CreateGraphics())
            {
                // Measured within the label's current size. Example: if the text needs 100 px and
                // the label is 72 px high, the form grows by 2 × 28 = 56 px; text that fits leaves
                // the height unchanged.
                Size textSize = TextRenderer.MeasureText(graphics, text, _labelText.Font, _labelText.Size);
                if (textSize.Height > _labelText.Height)
                {
                    this.Height += 2 * (textSize.Height - _labelText.Height);
                }
            }

            // Placement keeps the buttons centred: one button goes in column 2, two buttons in
            // columns 1 and 3, three in columns 1 to 3, and five fill every column.
            switch (buttons)
            {
                case MessageBoxButtons.OK:
                    _skinSmallButton3.Text = language.stringOk;
                    _skinSmallButton3.DialogResult = DialogResult.OK;
                    _skinSmallButton3.Visible = true;
                    break;
                case MessageBoxButtons.OKCancel:
                    _skinSmallButton2.Text = language.stringOk;
                    _skinSmallButton2.DialogResult = DialogResult.OK;
                    _skinSmallButton2.Visible = true;
                    _skinSmallButton4.Text = language.stringCancel;
                    _skinSmallButton4.DialogResult = DialogResult.Cancel;
                    _skinSmallButton4.Visible = true;
                    break;
                case MessageBoxButtons.AbortRetryIgnore:
                    _skinSmallButton2.Text = language.stringCancel;
                    _skinSmallButton2.DialogResult = DialogResult.Abort;
                    _skinSmallButton2.Visible = true;
                    _skinSmallButton3.Text = language.stringRetry;
                    _skinSmallButton3.DialogResult = DialogResult.Retry;
                    _skinSmallButton3.Visible = true;
                    _skinSmallButton4.Text = language.stringIgnore;
                    _skinSmallButton4.DialogResult = DialogResult.Ignore;
                    _skinSmallButton4.Visible = true;
                    break;
                case MessageBoxButtons.YesNoCancel:
                    if (!rememberOption)
                    {
                        _skinSmallButton2.Text = language.stringYes;
                        _skinSmallButton2.DialogResult = DialogResult.Yes;
                        _skinSmallButton2.Visible = true;
                        _skinSmallButton3.Text = language.stringNo;
                        _skinSmallButton3.DialogResult = DialogResult.No;
                        _skinSmallButton3.Visible = true;
                        _skinSmallButton4.Text = language.stringCancel;
                        _skinSmallButton4.DialogResult = DialogResult.Cancel;
                        _skinSmallButton4.Visible = true;
                    }
                    else
                    {
                        _skinSmallButton1.Text = language.stringYes;
                        _skinSmallButton1.DialogResult = DialogResult.Yes;
                        _skinSmallButton1.Visible = true;
                        _skinSmallButton2.Text = language.stringAll;
                        // Added alongside the shared Close handler from InitializeComponent, so
                        // clicking this button both closes the form and sets the flag.
                        _skinSmallButton2.Click += (e, a) => _remember = true;
                        _skinSmallButton2.DialogResult = DialogResult.Yes;
                        _skinSmallButton2.Visible = true;
                        _skinSmallButton3.Text = language.stringNo;
                        _skinSmallButton3.DialogResult = DialogResult.No;
                        _skinSmallButton3.Visible = true;
                        _skinSmallButton4.Text = language.stringNone;
                        _skinSmallButton4.Click += (e, a) => _remember = true;
                        _skinSmallButton4.DialogResult = DialogResult.No;
                        _skinSmallButton4.Visible = true;
                        _skinSmallButton5.Text = language.stringCancel;
                        _skinSmallButton5.DialogResult = DialogResult.Cancel;
                        _skinSmallButton5.Visible = true;
                    }
                    break;
                case MessageBoxButtons.YesNo:
                    _skinSmallButton2.Text = language.stringYes;
                    _skinSmallButton2.DialogResult = DialogResult.Yes;
                    _skinSmallButton2.Visible = true;
                    _skinSmallButton4.Text = language.stringNo;
                    _skinSmallButton4.DialogResult = DialogResult.No;
                    _skinSmallButton4.Visible = true;
                    break;
                case MessageBoxButtons.RetryCancel:
                    _skinSmallButton2.Text = language.stringRetry;
                    _skinSmallButton2.DialogResult = DialogResult.Retry;
                    _skinSmallButton2.Visible = true;
                    _skinSmallButton4.Text = language.stringCancel;
                    _skinSmallButton4.DialogResult = DialogResult.Cancel;
                    _skinSmallButton4.Visible = true;
                    break;
            }

            // MessageBoxIcon.Stop shares its value with Hand and Error, Exclamation with Warning,
            // and Asterisk with Information, so those names map here too. Other values, such as
            // None, leave the image empty.
            Icon sysIcon = null;
            switch (icon)
            {
                case MessageBoxIcon.Stop:
                    sysIcon = SystemIcons.Error;
                    break;

                case MessageBoxIcon.Question:
                    sysIcon = SystemIcons.Question;
                    break;

                case MessageBoxIcon.Exclamation:
                    sysIcon = SystemIcons.Warning;
                    break;

                case MessageBoxIcon.Asterisk:
                    sysIcon = SystemIcons.Information;
                    break;
            }
            if (sysIcon != null)
            {
                _labelImage.Image = sysIcon.ToBitmap();
            }
        }

        /// <summary>
        /// Only reached through the other constructor's this() chain, so every designer control
        /// exists before that constructor configures it.
        /// </summary>
        private SkinMessageBox()
        {
            InitializeComponent();
        }

        public bool Rememeber
        {
            get
            {
                return _remember;
            }
        }

        /// <summary>
        /// Each time the form becomes visible it is raised above sibling windows.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (this.Visible)
            {
                this.BringToFront();
            }
        }

        /// <summary>
        /// Shared Click handler for all five buttons, wired in InitializeComponent.
        /// </summary>
        private void _skinSmallButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
