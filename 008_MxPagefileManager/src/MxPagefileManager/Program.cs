/*
 * Main picks a culture from an install.cfg two folders above the executable, applies it to the
 * current thread, and then hands control to MyAppRunner. The runner logs to a file in the roaming
 * application data folder, named after the executable. Each message-loop cycle pumps queued
 * Windows messages while a short-lived timer can call GuiDispatcher.Process. RunUI shows MainForm,
 * ties its closing to End, and runs the given job while the form exists.
 */
using System;
using System.Common.Core;
using System.Common.Running;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace MxPagefileManager
{
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The invariant culture stays in effect when install.cfg is missing, unreadable, or
            // has no language line.
            CultureInfo culture = CultureInfo.InvariantCulture;

            // induce culture from install.cfg
            try
            {
                string exePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                // The path is resolved from the executable's folder, not from the working
                // directory.
                exePath = Path.Combine(exePath, @"..\..\install.cfg");
                if (File.Exists(exePath))
                {
                    string[] lines = File.ReadAllLines(exePath);
                    foreach (string line in lines)
                    {
                        string line_lowercase = line.ToLower();
                        // Only the first line starting with "language=" in any letter case is
                        // used, because the loop breaks after it whether parsing succeeds or
                        // fails.
                        if (line_lowercase.StartsWith("language="))
                        {
                            // Since the line is lower-cased, "Language=en_US" becomes "en-us".
                            string lang = line_lowercase.Replace("language=", string.Empty);
                            lang = lang.Replace("_", "-");
                            try
                            {
                                culture = CultureInfo.CreateSpecificCulture(lang);
                                break;
                            }
                            catch
                            {
                                // Names that fail to parse but contain "jp" map to Japanese, and
                                // any other failure keeps the invariant culture.
                                if (lang.Contains("jp"))
                                    culture = CultureInfo.CreateSpecificCulture("ja");
                                break;
                            }
                        }
                    }
                }
            }
            catch { }
            // Both the formatting culture and the UI culture for resource lookup are set before
            // any form is created.
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;

            using (MyAppRunner runner = new MyAppRunner())
            {
                runner.Run();
            }
        }
    }

    /// <summary>
    /// The runner of this application.
    /// </summary>
    class MyAppRunner : Runner
    {
        /// <summary>
        /// Construct
        /// </summary>
        public MyAppRunner()
            : base(CreateLogFilename())
        { 
        }

        private static string CreateLogFilename()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            path = Path.Combine(path, "BELRINOR");            
            // For example, "Tool.exe" gives "Tool.log" in that folder.
            path = Path.Combine(path, Path.GetFileName(Path.ChangeExtension( Assembly.GetEntryAssembly().Location, ".log")));
            return path;
        }

        /// <summary>
        /// Runs one cycle of the message loop.
        /// </summary>
        protected override void ProcessMessageLoop()
        {
            using (System.Windows.Forms.Timer t = new System.Windows.Forms.Timer())
            {
                t.Interval = (int)GuiLatency.TotalMilliseconds;

                t.Tick += (sender, arg) =>
                {
                    GuiDispatcher.Process();
                };

                t.Start();

                // The timer runs only during this single DoEvents pass and is stopped and disposed
                // afterwards.
                Application.DoEvents();
                t.Stop();
            }
        }

        /// <summary>
        /// Shows the main window and runs the given job.
        /// </summary>
        /// <param name="action">Job to run</param>
        protected override void RunUI(Job action)
        {
            using (MainForm main = new MainForm(GuiDispatcher))
            {
                // Closing the main window calls End on the runner.
                main.FormClosing += (sender, e) =>
                {
                    End();
                };

                main.Show();

                // The job runs after the form is shown, and the form is disposed when the job
                // returns.
                action.Invoke();
            }
        }
    }
}
