/*
 * SkinForm wraps an existing Form in a borderless frame. The client form is made non-top-level,
 * stripped of its border and docked into the body cell of a table layout, which is ringed by thin
 * edge panels, a title bar and a close button. Mouse events on the edge panels and the title bar
 * are turned into native hit-test codes and passed to API.MoveOrResize. Handlers set up in the
 * constructor keep closing, title text and visibility in step between the two forms. Both
 * constructors are private, so callers get an instance through ApplySkin.
 */
using System;
using System.Windows.Forms;

namespace Skinning {
    public class SkinForm : Form {
        #region Construction - Destruction

        private System.ComponentModel.IContainer components;
        private TableLayoutPanel _layout;
        private Panel _body;
        private Panel _top;
        private Panel _topleft;
        private Panel _topright;
        private Panel _bottomright;
        private Panel _bottomleft;
        private Panel _right;
        private Panel _left;
        private Panel _bottom;
        private SkinTitlebar _titleBar;
        private Panel _panelClose;
        private SkinAbort _skinCloseButton;

        /// <summary>
        /// Null when the client form does not implement IMessageFilter, in which case WndProc
        /// forwards nothing.
        /// </summary>
        private readonly IMessageFilter _clientForm;
        /// <summary>
        /// Taken from the client's border style before that style is overwritten; IsSubWindow
        /// clears it.
        /// </summary>
        private bool _isSizeable;
        /// <summary>
        /// The constructor only stores this value; it reaches the window handle only through the
        /// NoActivate setter.
        /// </summary>
        private bool _noactivate;
        private API _api = new API();
        
        private SkinForm()
            : base() {
            // Controls are built before the styles are set; any exception thrown by SetStyle is
            // swallowed.
            this.InitializeComponent();
            try {
                this.SetStyle(ControlStyles.ContainerControl, true);
                this.SetStyle(ControlStyles.UserPaint, true);
                this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                this.SetStyle(ControlStyles.DoubleBuffer, true);
                this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                this.SetStyle(ControlStyles.Opaque, true);
                this.SetStyle(ControlStyles.ResizeRedraw, false);
                this.SetStyle(ControlStyles.SupportsTransparentBackColor, false);
                this.SetStyle(ControlStyles.StandardDoubleClick, false);
                this.SetStyle(ControlStyles.Selectable, false);
            } catch {
            }

            // Written through base because this class's Font and ForeColor setters discard every
            // value.
            base.Font = SkinLoader.Instance.BelrinorFont;
            base.ForeColor = SkinLoader.Instance.ForegroundColor;
        }

        private SkinForm(Form clientForm, bool noactivation, bool brand)
            : this() {
            _titleBar.Brand = brand;
            _clientForm = clientForm as IMessageFilter;
            _noactivate = noactivation;
            _skinCloseButton.Visible = clientForm.ControlBox;
            TopMost = clientForm.TopMost;
            ShowInTaskbar = clientForm.ShowInTaskbar;
            ShowIcon = clientForm.ShowIcon;
            WindowState = clientForm.WindowState;
            // TopLevel must be false before the client is added to _body, because WinForms refuses
            // to parent a top-level form.
            clientForm.TopLevel = false;
            // Read before the border style is set to None, after which this test would always be
            // false.
            _isSizeable = clientForm.FormBorderStyle == FormBorderStyle.Sizable;
            clientForm.FormBorderStyle = FormBorderStyle.None;
            // With the designer widths of 3 px, a 400 px wide client gives a 406 px wide skin.
            this.Width = clientForm.Width + _left.Width + _right.Width;

            // A client that is not sizable gets 1 px border columns and rows instead of 3 px.
            if (!_isSizeable && _layout.ColumnCount > 0 && _layout.RowCount > 0) {
                _layout.ColumnStyles[0].Width = 1;
                _layout.ColumnStyles[_layout.ColumnCount - 1].Width = 1;
                _layout.RowStyles[0].Height = 1;
                _layout.RowStyles[_layout.RowCount - 1].Height = 1;
            }

            // An empty size means no limit, so it is copied only when set. For example, a client
            // minimum of 200x100 becomes 206x130 (3 + 3 edges, 3 + 3 + 24 chrome).
            if (!clientForm.MinimumSize.IsEmpty) {
                this.MinimumSize = new System.Drawing.Size(
                    clientForm.MinimumSize.Width + _left.Width + _right.Width,
                    clientForm.MinimumSize.Height + _top.Height + _bottom.Height + _titleBar.Height);
            }

            if (!clientForm.MaximumSize.IsEmpty) {
                this.MaximumSize = new System.Drawing.Size(
                    clientForm.MaximumSize.Width + _left.Width + _right.Width,
                    clientForm.MaximumSize.Height + _top.Height + _bottom.Height + _titleBar.Height);
            }

            this.Top = clientForm.Top;
            this.Left = clientForm.Left;
            StartPosition = clientForm.StartPosition;
            // A nonzero Top or Left switches to Manual placement so the copied coordinates are
            // used; when both are zero, the client's own start position rule is kept.
            if (clientForm.Top != 0) {
                StartPosition = FormStartPosition.Manual;
                this.Top = clientForm.Top;
            }
            if (clientForm.Left != 0) {
                StartPosition = FormStartPosition.Manual;
                this.Left = clientForm.Left;
            }

            // A 300 px tall client gives 300 + 24 + 3 + 3 = 330.
            this.Height = clientForm.Height + _titleBar.Height + _top.Height + _bottom.Height;
            this.Text = clientForm.Text;
            _titleBar.Text = clientForm.Text;
            clientForm.ForeColor = ForeColor;
            clientForm.Dock = DockStyle.Fill;
            _body.Controls.Add(clientForm);
            Icon = clientForm.Icon;

            // This flag is shared by the two handlers below. Closing the skin first cancels that
            // close and closes the client. When the client has closed, it copies its DialogResult,
            // sets the flag and closes the skin again, which then goes through. If the client
            // cancels its own closing, the skin stays open.
            bool clientClosed = false;
            FormClosing += (sender, e) => {
                if (!clientClosed) {
                    clientForm.Close();
                }
                e.Cancel = !clientClosed;
            };
            clientForm.FormClosed += (sender, e) => {
                DialogResult = clientForm.DialogResult;
                clientClosed = true;
                Close();
            };

            clientForm.TextChanged += (sender, e) => {
                this.Text = clientForm.Text;
                _titleBar.Text = clientForm.Text;
            };
            // If the client becomes hidden while the skin is also hidden, the skin is shown; the
            // handler below then shows the client again.
            clientForm.VisibleChanged += (sender, e) => {
                if (!this.Visible && !clientForm.Visible) {
                    this.Visible = true;
                }
            };
            this.VisibleChanged += (sender, e) => {
                if (this.Visible && !clientForm.Visible) {
                    clientForm.Visible = true;
                }
            };

            // Run here and again in OnResize so the edges follow every size change.
            Edges.DrawEdges(this, 0);
        }

        /// <summary>
        /// Assignments are ignored, so outside code cannot change the skin's font or text color.
        /// </summary>
        public override System.Drawing.Font Font {
            get { return base.Font; }
            set { /*nothing here*/ }
        }

        public override System.Drawing.Color ForeColor {
            get { return base.ForeColor; }
            set { /*nothing here*/ }
        }

        /// <summary>
        /// Cleanup.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Initialize the sub controls
        /// </summary>
        private void InitializeComponent() {
            this._layout = new TableLayoutPanel();
            this._topleft = new Panel();
            this._topright = new Panel();
            this._bottomright = new Panel();
            this._bottomleft = new Panel();
            this._right = new Panel();
            this._left = new Panel();
            this._bottom = new Panel();
            this._top = new Panel();
            this._body = new Panel();
            this._titleBar = new SkinTitlebar();
            this._panelClose = new Panel();
            this._skinCloseButton = new SkinAbort();


            this._layout.SuspendLayout();
            this._titleBar.SuspendLayout();


            this._panelClose.SuspendLayout();
            this.SuspendLayout();


            this._layout.ColumnCount = 3;
            this._layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 3F));
            this._layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 3F));

            this._layout.Controls.Add(this._topleft, 0, 0);
            this._layout.Controls.Add(this._topright, 2, 0);
            this._layout.Controls.Add(this._bottomright, 2, 3);
            this._layout.Controls.Add(this._bottomleft, 0, 3);
            this._layout.Controls.Add(this._right, 2, 1);
            this._layout.Controls.Add(this._left, 0, 1);
            this._layout.Controls.Add(this._bottom, 1, 3);
            this._layout.Controls.Add(this._top, 1, 0);
            this._layout.Controls.Add(this._body, 1, 2);
            this._layout.Controls.Add(this._titleBar, 1, 1);
            this._layout.Dock = System.Windows.Forms.DockStyle.Fill;
            this._layout.Location = new System.Drawing.Point(0, 0);
            this._layout.Margin = new System.Windows.Forms.Padding(0);
            this._layout.Name = "_layout";
            this._layout.RowCount = 4;
            this._layout.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.Absolute, 3F));
            this._layout.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this._layout.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._layout.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.Absolute, 3F));
            this._layout.RowStyles.Add(new RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this._layout.Size = new System.Drawing.Size(400, 300);
            this._layout.TabIndex = 0;


            this._topleft.BackColor = System.Drawing.SystemColors.ControlDark;
            this._topleft.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
            this._topleft.Dock = System.Windows.Forms.DockStyle.Fill;
            this._topleft.Location = new System.Drawing.Point(0, 0);
            this._topleft.Margin = new System.Windows.Forms.Padding(0);
            this._topleft.Name = "_topleft";
            this._topleft.Size = new System.Drawing.Size(3, 3);
            this._topleft.TabIndex = 1;
            this._topleft.MouseMove += ControlMouseMoveProcess;
            this._topleft.MouseDown += ControlMouseDownProcess;
            this._topleft.MouseUp += ControlMouseUpProcess;


            this._topright.BackColor = System.Drawing.SystemColors.ControlDark;
            this._topright.Cursor = System.Windows.Forms.Cursors.SizeNESW;
            this._topright.Dock = System.Windows.Forms.DockStyle.Fill;
            this._topright.Location = new System.Drawing.Point(397, 0);
            this._topright.Margin = new System.Windows.Forms.Padding(0);
            this._topright.Name = "_topright";
            this._topright.Size = new System.Drawing.Size(3, 3);
            this._topright.TabIndex = 1;
            this._topright.MouseMove += ControlMouseMoveProcess;
            this._topright.MouseDown += ControlMouseDownProcess;
            this._topright.MouseUp += ControlMouseUpProcess;


            this._bottomright.BackColor = System.Drawing.SystemColors.ControlDark;
            this._bottomright.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
            this._bottomright.Dock = System.Windows.Forms.DockStyle.Fill;
            this._bottomright.Location = new System.Drawing.Point(397, 297);
            this._bottomright.Margin = new System.Windows.Forms.Padding(0);
            this._bottomright.Name = "_bottomright";
            this._bottomright.Size = new System.Drawing.Size(3, 3);
            this._bottomright.TabIndex = 1;
            this._bottomright.MouseMove += ControlMouseMoveProcess;
            this._bottomright.MouseDown += ControlMouseDownProcess;
            this._bottomright.MouseUp += ControlMouseUpProcess;


            this._bottomleft.BackColor = System.Drawing.SystemColors.ControlDark;
            this._bottomleft.Cursor = System.Windows.Forms.Cursors.SizeNESW;
            this._bottomleft.Dock = System.Windows.Forms.DockStyle.Fill;
            this._bottomleft.Location = new System.Drawing.Point(0, 297);
            this._bottomleft.Margin = new System.Windows.Forms.Padding(0);
            this._bottomleft.Name = "_bottomleft";
            this._bottomleft.Size = new System.Drawing.Size(3, 3);
            this._bottomleft.TabIndex = 1;
            this._bottomleft.MouseMove += ControlMouseMoveProcess;
            this._bottomleft.MouseDown += ControlMouseDownProcess;
            this._bottomleft.MouseUp += ControlMouseUpProcess;


            this._right.BackColor = System.Drawing.SystemColors.ControlDark;
            this._right.Cursor = System.Windows.Forms.Cursors.SizeWE;
            this._right.Dock = System.Windows.Forms.DockStyle.Fill;
            this._right.Location = new System.Drawing.Point(397, 3);
            this._right.Margin = new System.Windows.Forms.Padding(0);
            this._right.Name = "_right";
            this._layout.SetRowSpan(this._right, 2);
            this._right.Size = new System.Drawing.Size(3, 294);
            this._right.TabIndex = 1;
            this._right.MouseMove += ControlMouseMoveProcess;
            this._right.MouseDown += ControlMouseDownProcess;
            this._right.MouseUp += ControlMouseUpProcess;


            this._left.BackColor = System.Drawing.SystemColors.ControlDark;
            this._left.Cursor = System.Windows.Forms.Cursors.SizeWE;
            this._left.Dock = System.Windows.Forms.DockStyle.Fill;
            this._left.Location = new System.Drawing.Point(0, 3);
            this._left.Margin = new System.Windows.Forms.Padding(0);
            this._left.Name = "_left";
            this._layout.SetRowSpan(this._left, 2);
            this._left.Size = new System.Drawing.Size(3, 294);
            this._left.TabIndex = 1;
            this._left.MouseMove += ControlMouseMoveProcess;
            this._left.MouseDown += ControlMouseDownProcess;
            this._left.MouseUp += ControlMouseUpProcess;


            this._bottom.BackColor = System.Drawing.SystemColors.ControlDark;
            this._bottom.Cursor = System.Windows.Forms.Cursors.SizeNS;
            this._bottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this._bottom.Location = new System.Drawing.Point(3, 297);
            this._bottom.Margin = new System.Windows.Forms.Padding(0);
            this._bottom.Name = "_bottom";
            this._bottom.Size = new System.Drawing.Size(394, 3);
            this._bottom.TabIndex = 1;
            this._bottom.MouseMove += ControlMouseMoveProcess;
            this._bottom.MouseDown += ControlMouseDownProcess;
            this._bottom.MouseUp += ControlMouseUpProcess;


            this._top.BackColor = System.Drawing.SystemColors.ControlDark;
            this._top.Cursor = System.Windows.Forms.Cursors.SizeNS;
            this._top.Dock = System.Windows.Forms.DockStyle.Fill;
            this._top.Location = new System.Drawing.Point(3, 0);
            this._top.Margin = new System.Windows.Forms.Padding(0);
            this._top.Name = "_top";
            this._top.Size = new System.Drawing.Size(394, 3);
            this._top.TabIndex = 1;
            this._top.MouseMove += ControlMouseMoveProcess;
            this._top.MouseDown += ControlMouseDownProcess;
            this._top.MouseUp += ControlMouseUpProcess;


            this._body.Dock = System.Windows.Forms.DockStyle.Fill;
            this._body.Location = new System.Drawing.Point(3, 26);
            this._body.Margin = new System.Windows.Forms.Padding(0);
            this._body.Name = "_body";
            this._body.Size = new System.Drawing.Size(394, 271);
            this._body.TabIndex = 0;


            this._titleBar.Brand = false;
            this._titleBar.Controls.Add(this._panelClose);
            this._titleBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this._titleBar.Font = new System.Drawing.Font("Belrinor Corpid", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this._titleBar.ForeColor = System.Drawing.Color.WhiteSmoke;
            this._titleBar.Location = new System.Drawing.Point(3, 3);
            this._titleBar.Margin = new System.Windows.Forms.Padding(0);
            this._titleBar.MaximumSize = new System.Drawing.Size(0, 24);
            this._titleBar.MinimumSize = new System.Drawing.Size(0, 24);
            this._titleBar.Name = "_titleBar";
            this._titleBar.Size = new System.Drawing.Size(394, 24);
            this._titleBar.TabIndex = 2;
            this._titleBar.Text = "Title";
            this._titleBar.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._titleBar.MouseMove += ControlMouseMoveProcess;
            this._titleBar.MouseDown += ControlMouseDownProcess;
            this._titleBar.MouseUp += ControlMouseUpProcess;


            // 
            // _panelClose
            // 
            this._panelClose.BackColor = System.Drawing.Color.Transparent;
            this._panelClose.Controls.Add(this._skinCloseButton);
            this._panelClose.Dock = System.Windows.Forms.DockStyle.Right;
            this._panelClose.Location = new System.Drawing.Point(371, 0);
            this._panelClose.Name = "_panelClose";
            this._panelClose.Padding = new System.Windows.Forms.Padding(4);
            this._panelClose.Size = new System.Drawing.Size(23, 24);
            this._panelClose.TabIndex = 0;


            // 
            // _skinCloseButton
            // 
            this._skinCloseButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this._skinCloseButton.Location = new System.Drawing.Point(4, 4);
            this._skinCloseButton.Margin = new System.Windows.Forms.Padding(0);
            this._skinCloseButton.MaximumSize = new System.Drawing.Size(16, 16);
            this._skinCloseButton.MinimumSize = new System.Drawing.Size(16, 16);
            this._skinCloseButton.Name = "_skinCloseButton";
            this._skinCloseButton.Size = new System.Drawing.Size(16, 16);
            this._skinCloseButton.TabIndex = 2;
            this._skinCloseButton.UseVisualStyleBackColor = false;
            this._skinCloseButton.Click += _skinCloseButton_Click;

            // 
            // SkinForm
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(400, 300);
            this.Controls.Add(this._layout);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "SkinForm";
            this.Text = "SkinForm";


            this._layout.ResumeLayout(false);
            this._titleBar.ResumeLayout(false);
            this._panelClose.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Overridden WndProc; allows an optional IMessageFilter to process window messages
        /// </summary>
        /// <param name="m">
        /// The Message to process.
        /// </param>
        protected override void WndProc(ref Message m) {
            // Base handling runs first. The client's PreFilterMessage return value is ignored, so
            // the client only observes messages and cannot block them.
            base.WndProc(ref m);
            if (_clientForm != null) {
                _clientForm.PreFilterMessage(ref m);
            }
        }

        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            Edges.DrawEdges(this, 0);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Uses activation and no brand; the returned form is not shown yet.
        /// </summary>
        public static SkinForm ApplySkin(Form clientForm) {
            return ApplySkin(clientForm, false, false);
        }

        public static SkinForm ApplySkin(Form clientForm, bool noactivation, bool brand) {
            var theSkin = new SkinForm(clientForm, noactivation, brand);
            return theSkin;
        }
        #endregion

        public bool IsSubWindow {
            // Only true has an effect. It hides the title bar and the top and left edges, zeroes
            // row styles 0, 1 and 4 and column 0, and marks the frame non-sizable. Any exception
            // is swallowed.
            set {
                if (value) {
                    try {
                        _titleBar.Visible = false;
                        ShowInTaskbar = false;
                        _top.Visible = false;
                        _left.Visible = false;
                        
                        _layout.SuspendLayout();
                        _layout.RowStyles[4].Height = 0;
                        _layout.RowStyles[1].Height = 0;
                        _layout.RowStyles[0].Height = 0;
                        _layout.ColumnStyles[0].Width = 0;
                        _layout.ResumeLayout();
                        _isSizeable = false;

                    } catch {
                    }
                }
            }
        }

        public bool NoActivate {
            get {
                return _noactivate;
            }
            set {
                _noactivate = value;
                // Reading Handle creates the window handle if none exists yet.
                API.SwitchNoActivationState(Handle, value);
            }
        }

        internal bool IsSizeable {
            get { return _isSizeable; }
        }
        #region Private Methods

        private void MaximizeClick(object sender, EventArgs e) {
            // Toggles between Maximized and Normal; a Minimized window goes to Maximized.
            if (this.WindowState == FormWindowState.Maximized) {
                this.WindowState = FormWindowState.Normal;
            } else {
                this.WindowState = FormWindowState.Maximized;
            }
        }

        private void MinimizeClick(object sender, EventArgs e) {
            this.WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// From a given control, extract the corresponding HitTest.
        /// </summary>
        /// <param name="sender"></param>
        /// <returns></returns>
        private NativeHitTest GetHitTest(object sender) {
            // The sender is compared by reference with each frame control. Anything else,
            // including a null or non-Control sender, yields HTNOWHERE; for example, _topleft
            // yields HTTOPLEFT.
            Control control = sender as Control;
            NativeHitTest hitTest = NativeHitTest.HTNOWHERE;
            
            if (control == _titleBar) {
                hitTest = NativeHitTest.HTCAPTION;
            } else if (control == _top) {
                hitTest = NativeHitTest.HTTOP;
            } else if (control == _topleft) {
                hitTest = NativeHitTest.HTTOPLEFT;
            } else if (control == _topright) {
                hitTest = NativeHitTest.HTTOPRIGHT;
            } else if (control == _left) {
                hitTest = NativeHitTest.HTLEFT;
            } else if (control == _right) {
                hitTest = NativeHitTest.HTRIGHT;
            } else if (control == _bottom) {
                hitTest = NativeHitTest.HTBOTTOM;
            } else if (control == _bottomleft) {
                hitTest = NativeHitTest.HTBOTTOMLEFT;
            } else if (control == _bottomright) {
                hitTest = NativeHitTest.HTBOTTOMRIGHT;
            }
            return hitTest;
        }


        #endregion


        #region Button behaviors

        private void _skinCloseButton_Click(object sender, EventArgs e) {
            // Goes through the skin's Close, so the client is closed first by the FormClosing
            // handler.
            this.Close();
        }

        #endregion

        #region Mouse behavior

        private void ControlMouseMoveProcess(object sender, MouseEventArgs e) {
            // Move, down and up all forward the same call; e.Location is relative to the sender
            // control, not to the skin form.
            _api.MoveOrResize(this, GetHitTest(sender), e.Location);
        }

        private void ControlMouseDownProcess(object sender, MouseEventArgs e) {
            _api.MoveOrResize(this, GetHitTest(sender), e.Location);
        }

        private void ControlMouseUpProcess(object sender, MouseEventArgs e) {
            _api.MoveOrResize(this, GetHitTest(sender), e.Location);
        }
        #endregion
    }
}
