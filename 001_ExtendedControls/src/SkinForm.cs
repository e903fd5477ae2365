/*
 * Wraps an ordinary Form inside a borderless frame that has its own title bar, caption buttons and
 * one-pixel edge panels. ApplySkin builds the frame. The frame makes the client a non-top-level
 * child docked in the body cell, copies its window settings and sizes, and uses event handlers to
 * keep title, visibility and closing in step between the two. Mouse events on the edge panels and
 * title bar become a hit-test code passed to API.MoveOrResize, so dragging them moves or resizes
 * the frame. Messages the frame receives also go to the client's PreFilterMessage when the client
 * implements IMessageFilter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ExtendedControls
{
	public class SkinForm : Form
	{
		/// <summary>
		/// The client cast to IMessageFilter. It is null when the client does not implement it, and
		/// then WndProc forwards nothing.
		/// </summary>
		private readonly IMessageFilter _clientForm;

		/// <summary>
		/// True only when the client had a Sizable border at wrap time. Setting IsSubWindow to true
		/// clears it.
		/// </summary>
		private bool _isSizeable;

		private System.ComponentModel.IContainer components;
		#region Designer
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
		private Panel _panelSeperator;
		private SkinTitleBar _titleBar;
		private SkinAbort _skinCloseButton;
		private SkinMinimizeButton _skinMinimizeButton;
		private SkinMaximizeButton _skinMaximizeButton;
		private Label _title;
		private Label _labelLeftPadding;
		#endregion
		#region static
		static public SkinForm ApplySkin(Form clientForm)
		{
			var sw = new SkinForm(clientForm);
			return sw;
		}
		/// <summary>
		/// Write-only. True hides the title bar and the top and left edges, and zeroes rows 0, 1, 2
		/// and 4 and columns 0 and 2, so only the body cell keeps space. False does nothing, so the
		/// change is one-way. Any exception from these steps is caught and ignored.
		/// </summary>
		public bool IsSubWindow
		{
			set
			{
				if (value)
				{
					try
					{
						_titleBar.Visible = false;
						ShowInTaskbar = false;
						_top.Visible = false;
						_left.Visible = false;
						_layout.SuspendLayout();
						_layout.RowStyles[4].Height = 0;
						_layout.RowStyles[2].Height = 0;
						_layout.RowStyles[1].Height = 0;
						_layout.RowStyles[0].Height = 0;
						_layout.ColumnStyles[2].Width = 0;
						_layout.ColumnStyles[0].Width = 0;
						_layout.ResumeLayout();
						_isSizeable = false;
					}
					catch
					{
					}
				}
			}
		}

		internal bool IsSizeable
		{
			get { return _isSizeable; }
		}
		#endregion
		/// <summary>
		/// The base handles the message first. PreFilterMessage's return value is ignored, so the
		/// client sees the message but cannot suppress it.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
			if (_clientForm != null)
			{
				_clientForm.PreFilterMessage(ref m);
			}
		}
		#region x-structor
		/// <summary>
		/// Chaining to this() runs InitializeComponent first, so the panels exist before their
		/// sizes are read below.
		/// </summary>
		private SkinForm(Form clientForm) : this()
		{
			_clientForm = clientForm as IMessageFilter;
			TopMost = clientForm.TopMost;
			ShowInTaskbar = clientForm.ShowInTaskbar;
			ShowIcon = clientForm.ShowIcon;
			WindowState = clientForm.WindowState;
			_skinMaximizeButton.Pressed = WindowState == FormWindowState.Maximized;
			_skinMinimizeButton.Enabled = clientForm.MinimizeBox;
			_skinMinimizeButton.Visible = clientForm.MinimizeBox;
			_skinMaximizeButton.Enabled = clientForm.MaximizeBox;
			_skinMaximizeButton.Visible = clientForm.MaximizeBox;

			// WinForms refuses to add a top-level Form as a child control, so this must precede
			// adding it to _body.
			clientForm.TopLevel = false;
			// Read before the border style is overwritten with None on the next line.
			_isSizeable = clientForm.FormBorderStyle == FormBorderStyle.Sizable;
			clientForm.FormBorderStyle = FormBorderStyle.None;

			// With the designer's 1-pixel edges, a 400-wide client gives a 402-wide frame.
			Width = clientForm.Width + _left.Width + _right.Width;
			
			// An empty size means no limit, so a limit is set only when the client has one, grown
			// by the same borders and title bar.
			if (!clientForm.MinimumSize.IsEmpty)
			{
				MinimumSize = new Size(clientForm.MinimumSize.Width + _left.Width + _right.Width,
				                       clientForm.MinimumSize.Height + _top.Height + _bottom.Height + _titleBar.Height);
			}

			if (!clientForm.MaximumSize.IsEmpty)
			{
				MaximumSize = new Size(clientForm.MaximumSize.Width + _left.Width + _right.Width,
				                       clientForm.MaximumSize.Height + _top.Height + _bottom.Height + _titleBar.Height);
			}
			Top = 0;
			Left = 0;

			StartPosition = clientForm.StartPosition;

			// A client at coordinate 0 keeps its own StartPosition. Any nonzero Top or Left
			// switches to Manual placement.
			if (clientForm.Top != 0)
			{
				StartPosition = FormStartPosition.Manual;
				Top = clientForm.Top;
			}
			if (clientForm.Left != 0)
			{
				StartPosition = FormStartPosition.Manual;
				Left = clientForm.Left;
			}
			
			// With the designer sizes, a 300-high client gives 300 + 22 + 1 + 1 = 324.
			Height = clientForm.Height + _titleBar.Height + _top.Height + _bottom.Height;
			Text = clientForm.Text;
			_title.Text = clientForm.Text;
			clientForm.ForeColor = ForeColor;

			clientForm.Dock = DockStyle.Fill;
			_body.Controls.Add(clientForm);
			Icon = clientForm.Icon;

			#region events

			{
				var clientClosed = false;
				// Closing the frame first cancels itself and closes the client. The client's
				// FormClosed then marks it closed and closes the frame again, which now passes. If
				// the client cancels its own close, FormClosed never fires and the frame stays
				// open.
				FormClosing += (sender, e) =>
				               	{
				               		if (!clientClosed)
				               		{
				               			clientForm.Close();
				               		}
				               		e.Cancel = !clientClosed;
				               	};
				clientForm.FormClosed += (sender, e) =>
				                         	{
				                         		// The dialog result is copied before the second
				                         		// Close, so ShowDialog on the frame returns what the
				                         		// client set.
				                         		// The flag is set first: Mono closes a modal
				                         		// form as soon as its DialogResult is set.
				                         		clientClosed = true;
				                         		DialogResult = clientForm.DialogResult;
				                         		Close();
				                         	};
			}

			// Keeps the frame caption and the drawn title in step with the client's text.
			clientForm.TextChanged += (e, g) =>
			                          	{
			                          		Text = clientForm.Text;
			                          		_title.Text = clientForm.Text;
			                          	};
			// Hiding the client hides the frame.
			clientForm.VisibleChanged += (e, g) =>
			                             	{
			                             		if (Visible && !clientForm.Visible)
			                             		{
			                             			Visible = false;
			                             		}
			                             	};
			// Mono raises no VisibleChanged for a client shown inside the hidden frame, only the
			// body's Layout for "Visible". The frame is shown to read whether the client is shown,
			// without showing the client meanwhile, so a client hidden there keeps the frame hidden.
			var readingClient = false;
			_body.Layout += (e, g) =>
			                {
			                	if (g.AffectedProperty == "Visible" && !Visible && !IsDisposed && !Disposing)
			                	{
			                		readingClient = true;
			                		Visible = true;
			                		readingClient = false;
			                		Visible = clientForm.Visible;
			                	}
			                };
			// Showing the frame shows a hidden client, except during the temporary show in the
			// Layout handler, when readingClient is set.
			VisibleChanged += (e, g) =>
			                  	{
			                  		if (Visible && !clientForm.Visible && !readingClient)
			                  		{
			                  			clientForm.Visible = true;
			                  		}
			                  	};
			#endregion
			#region hook for skincomboboxes docking in the titlebar
			// Title-bar combo boxes are moved out of the client and docked right, beside the
			// caption buttons. The loop runs over a copy, as each move takes a box out of the client.
			foreach (Control cnt in new System.Collections.ArrayList(clientForm.Controls))
			{
				var cb = cnt as SkinComboBox;
				if (cb != null && cb.DockInTitleBar)
				{
					cb.Dock = DockStyle.Right;
					cb.Margin = new Padding(0);
					_titleBar.Controls.Add(cb);
				}
			}
			#endregion
		}
		/// <summary>
		/// Styles are set after the designer controls exist. A failure in setting styles or the
		/// font is ignored and leaves the defaults.
		/// </summary>
		private SkinForm()
		{
			InitializeComponent();
			#region Overwrite some default Form stylestyles
			try
			{
				SetStyle(ControlStyles.ContainerControl, true);
				SetStyle(ControlStyles.UserPaint, true);
				SetStyle(ControlStyles.AllPaintingInWmPaint, true);
				SetStyle(ControlStyles.DoubleBuffer, true);
				SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
				SetStyle(ControlStyles.Opaque, true);
				SetStyle(ControlStyles.ResizeRedraw, false);
				SetStyle(ControlStyles.SupportsTransparentBackColor, false);
				SetStyle(ControlStyles.StandardDoubleClick, false);
				SetStyle(ControlStyles.Selectable, false);
				// We use the skinfont because its iffy when design with the default font
				base.Font = SkinImage.Instance.BelrinorFont;
			}
			catch
			{
			}
			#endregion
		}

		/// <summary>
		/// The setter discards every value, so the font stays the one the constructor set on
		/// base.Font.
		/// </summary>
		public override Font Font
		{
			get { return base.Font; }
			set
			{
			}
		}
		#endregion
		#region eventhandling , or who clicked on what
		private void CloseClick(object sender, EventArgs e)
		{
			Close();
		}
		/// <summary>
		/// Toggles between Maximized and Normal. Minimized counts as not maximized and goes to
		/// Maximized.
		/// </summary>
		private void MaximizeClick(object sender, EventArgs e)
		{
			if (WindowState == FormWindowState.Maximized)
			{
				WindowState = FormWindowState.Normal;
			}
			else
			{
				WindowState = FormWindowState.Maximized;
			}
		}
		private void MinimizeClick(object sender, EventArgs e)
		{
			WindowState = FormWindowState.Minimized;
		}
		/// <summary>
		/// The three mouse handlers are identical. Each passes the sender's hit-test code and the
		/// raw mouse arguments to API.MoveOrResize.
		/// </summary>
		private void ControlMouseMoveProcess(object sender, MouseEventArgs e)
		{
			API.MoveOrResize(this, GetHitTest(sender), e);
		}
		private void ControlMouseDownProcess(object sender, MouseEventArgs e)
		{
			API.MoveOrResize(this, GetHitTest(sender), e);
		}
		private void ControlMouseUpProcess(object sender, MouseEventArgs e)
		{
			API.MoveOrResize(this, GetHitTest(sender), e);
		}
		/// <summary>
		/// The title bar and both title labels count as caption, and each edge or corner panel maps
		/// to its matching edge. Any other sender, such as the separator, body or a caption button,
		/// yields HTNOWHERE.
		/// </summary>
		private API.HitTest GetHitTest(object sender)
		{
			var control = sender as Control;
			API.HitTest ht = API.HitTest.HTNOWHERE;
			if (control == _titleBar || control == _title || control == _labelLeftPadding)
			{
				ht = API.HitTest.HTCAPTION;
			}
			else if (control == _top)
			{
				ht = API.HitTest.HTTOP;
			}
			else if (control == _topleft)
			{
				ht = API.HitTest.HTTOPLEFT;
			}
			else if (control == _topright)
			{
				ht = API.HitTest.HTTOPRIGHT;
			}
			else if (control == _left)
			{
				ht = API.HitTest.HTLEFT;
			}
			else if (control == _right)
			{
				ht = API.HitTest.HTRIGHT;
			}
			else if (control == _bottom)
			{
				ht = API.HitTest.HTBOTTOM;
			}
			else if (control == _bottomleft)
			{
				ht = API.HitTest.HTBOTTOMLEFT;
			}
			else if (control == _bottomright)
			{
				ht = API.HitTest.HTBOTTOMRIGHT;
			}
			return ht;
		}
		#endregion
		/// <summary>
		/// The base dispose also disposes child controls, which include the client form docked in
		/// _body.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}//Dispose
		/// <summary>
		/// Builds a 3-column, 5-row grid. The side columns are 1 pixel wide. The rows are a 1-pixel
		/// top edge, a 23-pixel title row, a 1-pixel separator, the body taking the rest, and a
		/// 1-pixel bottom edge. The left and right panels span rows 1 to 3. IsSubWindow depends on
		/// these row and column indices.
		/// </summary>
		private void InitializeComponent()
		{
			this._layout = new System.Windows.Forms.TableLayoutPanel();
			this._topleft = new System.Windows.Forms.Panel();
			this._topright = new System.Windows.Forms.Panel();
			this._bottomright = new System.Windows.Forms.Panel();
			this._bottomleft = new System.Windows.Forms.Panel();
			this._right = new System.Windows.Forms.Panel();
			this._left = new System.Windows.Forms.Panel();
			this._bottom = new System.Windows.Forms.Panel();
			this._top = new System.Windows.Forms.Panel();
			this._body = new System.Windows.Forms.Panel();
			this._panelSeperator = new System.Windows.Forms.Panel();
			this._titleBar = new ExtendedControls.SkinTitleBar();
			this._title = new System.Windows.Forms.Label();
			this._labelLeftPadding = new System.Windows.Forms.Label();
			this._skinMinimizeButton = new ExtendedControls.SkinMinimizeButton();
			this._skinMaximizeButton = new ExtendedControls.SkinMaximizeButton();
			this._skinCloseButton = new ExtendedControls.SkinAbort();
			this._layout.SuspendLayout();
			this._titleBar.SuspendLayout();
			this.SuspendLayout();
			// 
			// layout
			// 
			this._layout.ColumnCount = 3;
			this._layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 1F));
			this._layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this._layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 1F));
			this._layout.Controls.Add(this._topleft, 0, 0);
			this._layout.Controls.Add(this._topright, 2, 0);
			this._layout.Controls.Add(this._bottomright, 2, 4);
			this._layout.Controls.Add(this._bottomleft, 0, 4);
			this._layout.Controls.Add(this._right, 2, 1);
			this._layout.Controls.Add(this._left, 0, 1);
			this._layout.Controls.Add(this._bottom, 1, 4);
			this._layout.Controls.Add(this._top, 1, 0);
			this._layout.Controls.Add(this._body, 1, 3);
			this._layout.Controls.Add(this._titleBar, 1, 1);
			this._layout.Controls.Add(this._panelSeperator, 1, 2);
			this._layout.Dock = System.Windows.Forms.DockStyle.Fill;
			this._layout.Location = new System.Drawing.Point(0, 0);
			this._layout.Margin = new System.Windows.Forms.Padding(0);
			this._layout.Name = "_layout";
			this._layout.RowCount = 5;
			this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 1F));
			this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 23F));
			this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 1F));
			this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this._layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 1F));
			this._layout.Size = new System.Drawing.Size(727, 421);
			this._layout.TabIndex = 0;
			// 
			// topleft
			// 
			this._topleft.BackColor = System.Drawing.SystemColors.ControlDark;
			this._topleft.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
			this._topleft.Dock = System.Windows.Forms.DockStyle.Fill;
			this._topleft.Location = new System.Drawing.Point(0, 0);
			this._topleft.Margin = new System.Windows.Forms.Padding(0);
			this._topleft.Name = "_topleft";
			this._topleft.Size = new System.Drawing.Size(1, 1);
			this._topleft.TabIndex = 1;
			this._topleft.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ControlMouseDownProcess);
			this._topleft.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ControlMouseMoveProcess);
			this._topleft.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUpProcess);
			// 
			// topright
			// 
			this._topright.BackColor = System.Drawing.SystemColors.ControlDark;
			this._topright.Cursor = System.Windows.Forms.Cursors.SizeNESW;
			this._topright.Dock = System.Windows.Forms.DockStyle.Fill;
			this._topright.Location = new System.Drawing.Point(726, 0);
			this._topright.Margin = new System.Windows.Forms.Padding(0);
			this._topright.Name = "_topright";
			this._topright.Size = new System.Drawing.Size(1, 1);
			this._topright.TabIndex = 1;
			this._topright.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ControlMouseDownProcess);
			this._topright.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ControlMouseMoveProcess);
			this._topright.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUpProcess);
			// 
			// bottomright
			// 
			this._bottomright.BackColor = System.Drawing.SystemColors.ControlDark;
			this._bottomright.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
			this._bottomright.Dock = System.Windows.Forms.DockStyle.Fill;
			this._bottomright.Location = new System.Drawing.Point(726, 420);
			this._bottomright.Margin = new System.Windows.Forms.Padding(0);
			this._bottomright.Name = "_bottomright";
			this._bottomright.Size = new System.Drawing.Size(1, 1);
			this._bottomright.TabIndex = 1;
			this._bottomright.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ControlMouseDownProcess);
			this._bottomright.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ControlMouseMoveProcess);
			this._bottomright.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUpProcess);
			// 
			// bottomleft
			// 
			this._bottomleft.BackColor = System.Drawing.SystemColors.ControlDark;
			this._bottomleft.Cursor = System.Windows.Forms.Cursors.SizeNESW;
			this._bottomleft.Dock = System.Windows.Forms.DockStyle.Fill;
			this._bottomleft.Location = new System.Drawing.Point(0, 420);
			this._bottomleft.Margin = new System.Windows.Forms.Padding(0);
			this._bottomleft.Name = "_bottomleft";
			this._bottomleft.Size = new System.Drawing.Size(1, 1);
			this._bottomleft.TabIndex = 1;
			this._bottomleft.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ControlMouseDownProcess);
			this._bottomleft.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ControlMouseMoveProcess);
			this._bottomleft.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUpProcess);
			// 
			// right
			// 
			this._right.BackColor = System.Drawing.SystemColors.ControlDark;
			this._right.Cursor = System.Windows.Forms.Cursors.SizeWE;
			this._right.Dock = System.Windows.Forms.DockStyle.Fill;
			this._right.Location = new System.Drawing.Point(726, 1);
			this._right.Margin = new System.Windows.Forms.Padding(0);
			this._right.Name = "_right";
			this._layout.SetRowSpan(this._right, 3);
			this._right.Size = new System.Drawing.Size(1, 419);
			this._right.TabIndex = 1;
			this._right.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ControlMouseDownProcess);
			this._right.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ControlMouseMoveProcess);
			this._right.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUpProcess);
			// 
			// left
			// 
			this._left.BackColor = System.Drawing.SystemColors.ControlDark;
			this._left.Cursor = System.Windows.Forms.Cursors.SizeWE;
			this._left.Dock = System.Windows.Forms.DockStyle.Fill;
			this._left.Location = new System.Drawing.Point(0, 1);
			this._left.Margin = new System.Windows.Forms.Padding(0);
			this._left.Name = "_left";
			this._layout.SetRowSpan(this._left, 3);
			this._left.Size = new System.Drawing.Size(1, 419);
			this._left.TabIndex = 1;
			this._left.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ControlMouseDownProcess);
			this._left.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ControlMouseMoveProcess);
			this._left.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUpProcess);
			// 
			// bottom
			// 
			this._bottom.BackColor = System.Drawing.SystemColors.ControlDark;
			this._bottom.Cursor = System.Windows.Forms.Cursors.SizeNS;
			this._bottom.Dock = System.Windows.Forms.DockStyle.Fill;
			this._bottom.Location = new System.Drawing.Point(1, 420);
			this._bottom.Margin = new System.Windows.Forms.Padding(0);
			this._bottom.Name = "_bottom";
			this._bottom.Size = new System.Drawing.Size(725, 1);
			this._bottom.TabIndex = 1;
			this._bottom.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ControlMouseDownProcess);
			this._bottom.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ControlMouseMoveProcess);
			this._bottom.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUpProcess);
			// 
			// top
			// 
			this._top.BackColor = System.Drawing.SystemColors.ControlDark;
			this._top.Cursor = System.Windows.Forms.Cursors.SizeNS;
			this._top.Dock = System.Windows.Forms.DockStyle.Fill;
			this._top.Location = new System.Drawing.Point(1, 0);
			this._top.Margin = new System.Windows.Forms.Padding(0);
			this._top.Name = "_top";
			this._top.Size = new System.Drawing.Size(725, 1);
			this._top.TabIndex = 1;
			this._top.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ControlMouseDownProcess);
			this._top.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ControlMouseMoveProcess);
			this._top.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUpProcess);
			// 
			// body
			// 
			this._body.BackColor = System.Drawing.Color.WhiteSmoke;
			this._body.Dock = System.Windows.Forms.DockStyle.Fill;
			this._body.Location = new System.Drawing.Point(1, 25);
			this._body.Margin = new System.Windows.Forms.Padding(0);
			this._body.Name = "_body";
			this._body.Size = new System.Drawing.Size(725, 395);
			this._body.TabIndex = 0;
			// 
			// panelSeperator
			// 
			this._panelSeperator.BackColor = System.Drawing.SystemColors.ControlDark;
			this._panelSeperator.Dock = System.Windows.Forms.DockStyle.Fill;
			this._panelSeperator.Location = new System.Drawing.Point(1, 24);
			this._panelSeperator.Margin = new System.Windows.Forms.Padding(0);
			this._panelSeperator.Name = "_panelSeperator";
			this._panelSeperator.Size = new System.Drawing.Size(725, 1);
			this._panelSeperator.TabIndex = 3;
			// 
			// titleBar
			// 
			this._titleBar.Controls.Add(this._title);
			this._titleBar.Controls.Add(this._labelLeftPadding);
			this._titleBar.Controls.Add(this._skinMinimizeButton);
			this._titleBar.Controls.Add(this._skinMaximizeButton);
			this._titleBar.Controls.Add(this._skinCloseButton);
			this._titleBar.Dock = System.Windows.Forms.DockStyle.Fill;
			this._titleBar.Font = new System.Drawing.Font("Belrinor Corpid", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			this._titleBar.Location = new System.Drawing.Point(1, 1);
			this._titleBar.Margin = new System.Windows.Forms.Padding(0);
			this._titleBar.MaximumSize = new System.Drawing.Size(0, 22);
			this._titleBar.MinimumSize = new System.Drawing.Size(0, 22);
			this._titleBar.Name = "_titleBar";
			this._titleBar.Size = new System.Drawing.Size(725, 22);
			this._titleBar.TabIndex = 2;
			this._titleBar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ControlMouseDownProcess);
			this._titleBar.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ControlMouseMoveProcess);
			this._titleBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUpProcess);
			// 
			// title
			// 
			this._title.BackColor = System.Drawing.Color.Transparent;
			this._title.Dock = System.Windows.Forms.DockStyle.Fill;
			this._title.Location = new System.Drawing.Point(71, 0);
			this._title.Margin = new System.Windows.Forms.Padding(0);
			this._title.Name = "_title";
			this._title.Size = new System.Drawing.Size(573, 22);
			this._title.TabIndex = 5;
			this._title.Text = "Title";
			this._title.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this._title.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ControlMouseDownProcess);
			this._title.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ControlMouseMoveProcess);
			this._title.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUpProcess);
			// 
			// labelLeftPadding
			// 
			this._labelLeftPadding.BackColor = System.Drawing.Color.Transparent;
			this._labelLeftPadding.Dock = System.Windows.Forms.DockStyle.Left;
			this._labelLeftPadding.Location = new System.Drawing.Point(0, 0);
			this._labelLeftPadding.Margin = new System.Windows.Forms.Padding(0);
			this._labelLeftPadding.Name = "_labelLeftPadding";
			this._labelLeftPadding.Size = new System.Drawing.Size(71, 22);
			this._labelLeftPadding.TabIndex = 4;
			this._labelLeftPadding.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ControlMouseDownProcess);
			this._labelLeftPadding.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ControlMouseMoveProcess);
			this._labelLeftPadding.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ControlMouseUpProcess);
			// 
			// skinMinimizeButton
			// 
			this._skinMinimizeButton.BackColor = System.Drawing.Color.Transparent;
			this._skinMinimizeButton.Dock = System.Windows.Forms.DockStyle.Right;
			this._skinMinimizeButton.Location = new System.Drawing.Point(644, 0);
			this._skinMinimizeButton.MaximumSize = new System.Drawing.Size(27, 22);
			this._skinMinimizeButton.MinimumSize = new System.Drawing.Size(27, 22);
			this._skinMinimizeButton.Name = "_skinMinimizeButton";
			this._skinMinimizeButton.Size = new System.Drawing.Size(27, 22);
			this._skinMinimizeButton.TabIndex = 3;
			this._skinMinimizeButton.UseVisualStyleBackColor = false;
			this._skinMinimizeButton.Click += new System.EventHandler(this.MinimizeClick);
			// 
			// skinMaximizeButton
			// 
			this._skinMaximizeButton.BackColor = System.Drawing.Color.Transparent;
			this._skinMaximizeButton.Dock = System.Windows.Forms.DockStyle.Right;
			this._skinMaximizeButton.Location = new System.Drawing.Point(671, 0);
			this._skinMaximizeButton.MaximumSize = new System.Drawing.Size(27, 22);
			this._skinMaximizeButton.MinimumSize = new System.Drawing.Size(27, 22);
			this._skinMaximizeButton.Name = "_skinMaximizeButton";
			this._skinMaximizeButton.Pressed = false;
			this._skinMaximizeButton.Size = new System.Drawing.Size(27, 22);
			this._skinMaximizeButton.TabIndex = 2;
			this._skinMaximizeButton.UseVisualStyleBackColor = false;
			this._skinMaximizeButton.Click += new System.EventHandler(this.MaximizeClick);
			// 
			// skinCloseButton
			// 
			this._skinCloseButton.BackColor = System.Drawing.Color.Transparent;
			this._skinCloseButton.Dock = System.Windows.Forms.DockStyle.Right;
			this._skinCloseButton.Location = new System.Drawing.Point(698, 0);
			this._skinCloseButton.MaximumSize = new System.Drawing.Size(27, 22);
			this._skinCloseButton.MinimumSize = new System.Drawing.Size(27, 22);
			this._skinCloseButton.Name = "_skinCloseButton";
			this._skinCloseButton.Size = new System.Drawing.Size(27, 22);
			this._skinCloseButton.TabIndex = 1;
			this._skinCloseButton.UseVisualStyleBackColor = false;
			this._skinCloseButton.Click += new System.EventHandler(this.CloseClick);
			// 
			// SkinForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(727, 421);
			this.Controls.Add(this._layout);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SkinForm";
			this.Text = "SkinForm";
			this._layout.ResumeLayout(false);
			this._titleBar.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}
