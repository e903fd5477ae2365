using System;
using System.IO;
using System.Reflection;

namespace MxContentMenuManager
{
  using System.Common.Core;
  using System.Common.Running;
  
  internal class MyAppRunner : Runner
  {
    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    public MyAppRunner()
      : base(CreateLogFilename ())
    {
    }
    
    /// <summary>
    /// The log path is roaming AppData, a fixed subfolder, and the entry assembly's file name with
    /// ".log" as its extension. For example, "C:\Tools\Manager.exe" gives
    /// "&lt;AppData&gt;\BELRINOR\Manager.log".
    /// </summary>
    private static string CreateLogFilename ()
    {
      string path = Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData);
      path = Path.Combine (path, "BELRINOR");
      path = Path.Combine (path, Path.GetFileName (Path.ChangeExtension (Assembly.GetEntryAssembly ().Location, ".log")));
      return path;
    }
    
    protected override void RunUI (Job action)
    {
      MainForm mainForm = new MainForm(GuiDispatcher);
      try {
        // Closing the form ends the runner, so the message loop stops.
        mainForm.FormClosing += delegate { End(); };
        mainForm.Show();
        
        // Start
        action();
      } finally {
        if (mainForm != null)
          mainForm.Dispose();
      }
    }
     
    protected override void ProcessMessageLoop()
    {
      // Just a dummy, to avoid the exit condition.
      using (System.Windows.Forms.Timer dummy = new System.Windows.Forms.Timer ()) {
        // The Timer rejects intervals below 1, so a GuiLatency under 1 ms would throw here.
        dummy.Interval = (int) GuiLatency.TotalMilliseconds;
        dummy.Tick += delegate { GuiDispatcher.Process (); };
        dummy.Start();
      
        // Process the pending messages.
        System.Windows.Forms.Application.DoEvents();
        
        // Stop the timer.
        dummy.Stop();
      }
    }
  }
}
