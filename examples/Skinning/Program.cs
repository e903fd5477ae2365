/*
 * Builds an ordinary Form with one of each skinned control at fixed client coordinates, wires a
 * click handler, then wraps the form in the skinned frame returned by SkinForm.ApplySkin and runs
 * that frame as the main window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Skinning;

namespace SkinningExample
{
    /// <summary>
    /// Shows the skinned controls of the Skinning library on one form inside the skinned frame.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment for dialogs such as MessageBox.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Must run before any control is created to take effect.
            Application.EnableVisualStyles();
            Form form = new Form { Text = "Skinning example", ClientSize = new Size(360, 230), StartPosition = FormStartPosition.CenterScreen };

            form.Controls.Add(new SkinLabel { Text = "Skinned controls", FontBold = true, Location = new Point(12, 10), Size = new Size(200, 18) });
            SkinButton button = new SkinButton { Text = "Button", Location = new Point(12, 36), Size = new Size(100, 28) };
            form.Controls.Add(button);
            form.Controls.Add(new SkinCheckButton { Text = "Toggle", Checked = true, Location = new Point(124, 36), Size = new Size(100, 28) });
            form.Controls.Add(new SkinInfoButton { Location = new Point(236, 42) });
            form.Controls.Add(new SkinCheckBox { Text = "Check box", Checked = true, Location = new Point(12, 76), Size = new Size(120, 20) });

            // The text box is docked to fill its SkinTextBoxBackground, which is placed in a
            // 212×50 panel.
            Panel textHost = new Panel { Location = new Point(12, 106), Size = new Size(212, 50) };
            SkinTextBoxBackground background = new SkinTextBoxBackground();
            background.Controls.Add(new SkinTextBox { Text = "Text box", Dock = DockStyle.Fill });
            textHost.Controls.Add(background);
            form.Controls.Add(textHost);

            form.Controls.Add(new SkinLabel { Text = "Lights:", Location = new Point(236, 76), Size = new Size(50, 18) });
            form.Controls.Add(new SkinLights { Level = SkinLights.Levels.Green, Location = new Point(236, 100) });
            form.Controls.Add(new SkinLights { Level = SkinLights.Levels.Yellow, Location = new Point(262, 100) });
            // Count is set only on the red light; the other two keep their default.
            form.Controls.Add(new SkinLights { Level = SkinLights.Levels.Red, Count = 3, Location = new Point(288, 100) });
            form.Controls.Add(new SkinTrackBar { Minimum = 0, Maximum = 9, Value = 5, Location = new Point(12, 168), Size = new Size(336, 45) });

            // The message box is owned by the client form, which after ApplySkin sits inside the
            // frame.
            button.Click += (sender, e) => MessageBox.Show(form, "SkinButton clicked");
            // The frame is run instead of the form, because ApplySkin moves the form into it;
            // closing the frame ends the message loop.
            Application.Run(SkinForm.ApplySkin(form));
        }
    }
}
