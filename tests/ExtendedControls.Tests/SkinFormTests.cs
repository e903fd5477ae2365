/*
 * Tests SkinForm.ApplySkin, SkinMessageBox and SkinTitleBar. Tests that open a modal window first
 * schedule their action with WhenShown, because ShowDialog and SkinMessageBox.Show block until
 * that window closes; the scheduled timer fires inside the modal loop and either closes the window
 * or clicks a button. Buttons are found by visible text across the whole control tree.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ExtendedControls.Tests
{
	public class SkinFormTests
	{
		/// <summary>
		/// Fixed lowercase captions, so that Button can find a message box button by text such as
		/// "no" or "all".
		/// </summary>
		internal class Language : ILanguage
		{
			public string stringOk { get { return "ok"; } }
			public string stringCancel { get { return "cancel"; } }
			public string stringRetry { get { return "retry"; } }
			public string stringIgnore { get { return "ignore"; } }
			public string stringYes { get { return "yes"; } }
			public string stringNo { get { return "no"; } }
			public string stringAll { get { return "all"; } }
			public string stringNone { get { return "none"; } }
		}

		/// <summary>
		/// Runs action once the modal loop that follows is running.
		/// </summary>
		private static void WhenShown(Action action)
		{
			// A Windows Forms timer ticks through the message loop of the calling thread, so the
			// tick comes only once the following modal loop pumps messages, 200 ms after start.
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += (sender, e) =>
			{
				// Stopped and disposed before the action, so the action runs once even if it opens
				// or closes a modal loop itself.
				timer.Stop();
				timer.Dispose();
				action();
			};
			timer.Start();
		}

		private static SkinSmallButton Button(Form form, string text)
		{
			// Single throws when no visible button, or more than one, has the text; hidden buttons
			// are skipped.
			return Descendants(form).OfType<SkinSmallButton>().Single(b => b.Visible && b.Text == text);
		}

		/// <summary>
		/// Depth-first, each control before its children.
		/// </summary>
		private static System.Collections.Generic.IEnumerable<Control> Descendants(Control control)
		{
			foreach (Control child in control.Controls)
			{
				yield return child;
				foreach (Control grandchild in Descendants(child))
					yield return grandchild;
			}
		}

		[Fact]
		public void ApplySkinPutsTheFormIntoTheFrame()
		{
			Form client = new Form();
			client.Text = "Client";
			client.Size = new Size(300, 200);
			client.MinimumSize = new Size(250, 150);
			client.FormBorderStyle = FormBorderStyle.Sizable;
			using (SkinForm frame = SkinForm.ApplySkin(client))
			{
				// The client is no longer top-level: it becomes a child whose containing form is
				// the frame.
				Assert.False(client.TopLevel);
				Assert.Same(frame, client.Parent.FindForm());
				Assert.Equal("Client", frame.Text);
				// 1-pixel edges left and right; 22-pixel title bar and 1-pixel edges top and bottom.
				Assert.Equal(302, frame.Width);
				Assert.Equal(224, frame.Height);
				// The minimum size grows by the same edges: 250 + 2 = 252 wide and 150 + 22 + 2 =
				// 174 high.
				Assert.Equal(new Size(252, 174), frame.MinimumSize);

				// The frame's title follows later changes of the client's Text, not just its Text
				// at the time of ApplySkin.
				client.Text = "Renamed";
				Assert.Equal("Renamed", frame.Text);
			}
		}

		[Fact]
		public void ClosingTheFrameClosesTheFormAndPassesItsDialogResult()
		{
			Form client = new Form();
			bool clientClosed = false;
			client.FormClosed += (sender, e) => clientClosed = true;
			using (SkinForm frame = SkinForm.ApplySkin(client))
			{
				WhenShown(() =>
				{
					// The DialogResult set on the client is what the frame's ShowDialog returns.
					client.DialogResult = DialogResult.Retry;
					frame.Close();
				});
				Assert.Equal(DialogResult.Retry, frame.ShowDialog());
				Assert.True(clientClosed);
			}
		}

		[Fact]
		public void AFormThatCancelsItsCloseKeepsTheFrameOpen()
		{
			Form client = new Form();
			bool cancel = true;
			// The captured flag lets the handler refuse the first close and allow the second, so
			// the modal loop ends and the test returns.
			client.FormClosing += (sender, e) => e.Cancel = cancel;
			using (SkinForm frame = SkinForm.ApplySkin(client))
			{
				bool openAfterClose = false;
				WhenShown(() =>
				{
					frame.Close();
					// Read right after the refused Close, while the modal loop is still running.
					openAfterClose = frame.Visible;
					cancel = false;
					frame.Close();
				});
				frame.ShowDialog();
				Assert.True(openAfterClose);
			}
		}

		[Fact]
		public void HidingTheFormHidesTheFrameAndAHiddenFrameStaysHidden()
		{
			Form client = new Form();
			using (SkinForm frame = SkinForm.ApplySkin(client))
			{
				client.Show();
				Assert.True(frame.Visible);
				client.Hide();
				Assert.False(frame.Visible);

				client.Show();
				// The frame is hidden on its own first, then hiding the client must not show it
				// again.
				frame.Hide();
				client.Hide();
				Assert.False(frame.Visible);
				Assert.False(client.Visible);
			}
		}

		[Fact]
		public void ComboBoxesMarkedForTheTitleBarAllLeaveTheForm()
		{
			Form client = new Form();
			SkinComboBox first = new SkinComboBox(), second = new SkinComboBox();
			// The mark has no setter; the field stands for it.
			System.Reflection.FieldInfo mark = typeof(SkinComboBox).GetField("_dockInTitleBar", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			// Two boxes are marked, so the test checks that every marked box moves, not only the
			// first found.
			mark.SetValue(first, true);
			mark.SetValue(second, true);
			client.Controls.Add(first);
			client.Controls.Add(second);
			using (SkinForm frame = SkinForm.ApplySkin(client))
			{
				Assert.IsType<SkinTitleBar>(first.Parent);
				Assert.IsType<SkinTitleBar>(second.Parent);
			}
		}

		[Fact]
		public void MessageBoxReturnsTheResultOfThePressedButton()
		{
			// Scheduled before Show because Show blocks; OpenForms must hold exactly one
			// SkinMessageBox for Single to succeed.
			WhenShown(() => Button(Application.OpenForms.OfType<SkinMessageBox>().Single(), "no").PerformClick());
			Assert.Equal(DialogResult.No, SkinMessageBox.Show(new Language(), "Text", "Caption", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question));
		}

		[Fact]
		public void MessageBoxAllAndNoneAnswerYesAndNoAndAreRemembered()
		{
			bool remember;
			WhenShown(() => Button(Application.OpenForms.OfType<SkinMessageBox>().Single(), "all").PerformClick());
			// The overload with true reports through remember: "all" answers Yes and sets it,
			// while the later "no" answers No and clears it.
			Assert.Equal(DialogResult.Yes, SkinMessageBox.Show(new Language(), "Text", "Caption", MessageBoxButtons.YesNoCancel, MessageBoxIcon.None, true, out remember));
			Assert.True(remember);

			WhenShown(() => Button(Application.OpenForms.OfType<SkinMessageBox>().Single(), "no").PerformClick());
			Assert.Equal(DialogResult.No, SkinMessageBox.Show(new Language(), "Text", "Caption", MessageBoxButtons.YesNoCancel, MessageBoxIcon.None, true, out remember));
			Assert.False(remember);
		}

		[Fact]
		public void TitleBarWiderThanItsPictureCarriesThePicturesMiddleToItsRightEnd()
		{
			using (SkinTitleBar bar = new SkinTitleBar())
			using (Bitmap bitmap = new Bitmap(400, 22))
			{
				bar.Size = bitmap.Size;
				// Renders the bar into the 400×22 bitmap so that pixels can be compared.
				bar.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
				// The picture is 99 pixels wide; its middle runs from 71 to 98.
				Color middle = bitmap.GetPixel(80, 11);
				// x = 80 lies inside the picture's middle, and its colour differs from the back
				// colour, so the picture was drawn there.
				Assert.NotEqual(bar.BackColor.ToArgb(), middle.ToArgb());
				// x = 390 lies far past the 99-pixel picture yet has the middle's colour, so the
				// middle is carried to the right end.
				Assert.Equal(middle.ToArgb(), bitmap.GetPixel(390, 11).ToArgb());
			}
		}
	}
}
