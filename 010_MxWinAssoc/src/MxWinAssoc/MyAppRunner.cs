/*
 * Runs the association form under the Runner base class, logging to a file in the user's
 * application-data folder. RunUI shows MainForm bound to GuiDispatcher, and closing the form ends
 * the runner. ProcessMessageLoop handles pending window messages, while a timer drives the
 * dispatcher.
 */
using System;
using System.Windows.Forms;
using System.Common.Core;
using System.Common.Running;
using System.IO;

namespace MxWinAssoc
{
    class MyAppRunner : Runner
    {
        public MyAppRunner()
            : base(CreateLogFilename())
        {
        }

        /// <summary>
        /// For an entry assembly "Tool.exe" this yields
        /// ApplicationData\&lt;FileInfos.CompanyName&gt;\Tool.log.
        /// </summary>
        private static string CreateLogFilename()
        {
            string logpath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            logpath = Path.Combine(logpath, System.Reflection.FileInfos.CompanyName);
            logpath = Path.Combine(logpath, Path.GetFileName(Path.ChangeExtension(System.Reflection.Assembly.GetEntryAssembly().Location, ".log")));
            return logpath;
        }

        protected override void RunUI(Job action)
        {
            using(var form = new MainForm(GuiDispatcher)) {
                form.FormClosing += (object sender, FormClosingEventArgs e) => {
                    End();
                };

                form.Show();
                action.Invoke();
            }
        }

        protected override void ProcessMessageLoop()
        {
            using(var timer = new Timer()) {
                // Tick events delivered during DoEvents call GuiDispatcher.Process, which advances
                // queued tasks such as FillListTask.
                timer.Interval = (int)GuiLatency.TotalMilliseconds;
                timer.Tick += (object sender, EventArgs arg) => {
                    GuiDispatcher.Process();
                };

                timer.Start();
                Application.DoEvents();
                timer.Stop();
            }
        }
    }
}
