/*
 * Wraps a native defragmentation library to analyze fixed drives for fragmentation and to
 * defragment them, and reports the outcome as tray plug-in results. MxFragmentation registers a
 * threshold setting, an optimize setting and one enable setting per drive. PrivateAnalyze and
 * Defragment then create a native context, run an order file against the chosen volumes and read
 * values back through macro replacement. The context is the shared state: it is stored under a
 * lock so GetProgress and Stop can act on a run from another thread, and Dispose swaps it to zero
 * before cleaning it up. MyDefrag picks the 32- or 64-bit library by pointer size.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

using System.Timers;
using MxDefragModule.Properties;

namespace MxDefragModule
{
  public class MxFragmentation : IDisposable
  {
    #region publics

    /// <summary>
    /// creates an MxFragmentation object
    /// </summary>
    public MxFragmentation()
    {
      // The separators are captured before the thread culture is replaced below, so parsing in
      // GetProgress and PrivateAnalyze uses these values and not the configured language; the
      // delegate is started asynchronously and awaited at once, so the value comes from the thread
      // that runs it.
      System.Common.Core.Function<string> thousandSepFunc = () => System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
      _thousendSeparator = thousandSepFunc.EndInvoke(thousandSepFunc.BeginInvoke(null, null));
      System.Common.Core.Function<string> decimalSepFunc = () => System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
      _decimalSeparator = decimalSepFunc.EndInvoke(decimalSepFunc.BeginInvoke(null, null));

      System.Globalization.CultureInfo culture = null;
      // Underscores become hyphens, e.g. "de_DE" becomes "de-DE"; a name CreateSpecificCulture
      // rejects leaves culture null, and the thread keeps its current culture.
      string language = System.Common.Extensions.InstallConfig.GetValueFromKey("Language");
      if (!string.IsNullOrEmpty(language))
      {
        try
        {
          culture = System.Globalization.CultureInfo.CreateSpecificCulture(language.Replace("_", "-"));
        }
        catch (Exception)
        {

        }
        if (culture != null)
        {
          System.Threading.Thread.CurrentThread.CurrentCulture = culture;
          System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
        }
      }


      // The threshold is a percentage compared in PrivateAnalyze; values outside 0 to 100 are
      // clamped by _settings_SettingsChanged.
      _settings.Add(SettingsID_Threshold, MxDefragModuleLanguage.SettingsThreshold, 10.0);
      _settings.Add(SettingsID_OptimizeAfterwards, MxDefragModuleLanguage.SettingsOptimizeAfterwards, false);
      _settings.SettingsChanged += new MxTrayPlugIn.Settings.SettingsChangedHandler(_settings_SettingsChanged);

      // Each drive gets an enable setting keyed by the character code of its root letter,
      // defaulting to true, so all checkable drives are analyzed until a user turns one off.
      foreach (System.IO.DriveInfo driveInfo in CheckableDrives)
      {
        _settings.Add(RootToSettingsId(driveInfo.RootDirectory.ToString()), RootToSettingsKey(driveInfo.RootDirectory.ToString()), true);
      }
    }
    
    /// <summary>
    /// returns all the fragmentation plugin results for all found hd's
    /// </summary>
    /// <returns>collection of DefragPluginResults</returns>
    public System.Collections.Generic.IEnumerable<DefragPluginResult> Analyze()
    {
      // A null drive makes PrivateAnalyze take every checkable drive; the result is null when no
      // drive produced a result.
      return PrivateAnalyze(null);
    }

    /// <summary>
    /// like analyze, but only checks the system drive.
    /// </summary>
    /// <returns>an enumerable with only one item when there are no problems</returns>
    public System.Collections.Generic.IEnumerable<DefragPluginResult> AnalyzeSystemDrive()
    {
      // SystemDirectory is empty under Mono on Linux; with the separator appended the root is "/"
      // there, and still e.g. "C:\" on Windows.
      string systemDrive = System.IO.Path.GetPathRoot(Environment.SystemDirectory + System.IO.Path.DirectorySeparatorChar);
      System.Collections.Generic.IEnumerable<DefragPluginResult> result;

      // SSDs are reported as needing no defragmentation without running the native analysis at
      // all.
      if (IsSSDPath(systemDrive))
      {
        result = new DefragPluginResult[] { new DefragPluginResult(RootToSettingsId(systemDrive), MxDefragModuleLanguage.DefragmentNotNecessary, string.Empty, string.Empty, MxTrayPlugIn.Levels.NoProblem, 0) };
      }
      else
      {
        result = PrivateAnalyze(systemDrive);
      }

      // PrivateAnalyze returns null when the system drive is not checkable, disabled or failed to
      // parse, and that case is turned into the same single no-problem result.
      return result ?? new DefragPluginResult[] { new DefragPluginResult(RootToSettingsId(systemDrive), MxDefragModuleLanguage.DefragmentNotNecessary, string.Empty, string.Empty, MxTrayPlugIn.Levels.NoProblem, 0) };
    }

    public void DefragSystemDrive()
    {
      string systemDrive = System.IO.Path.GetPathRoot(Environment.SystemDirectory + System.IO.Path.DirectorySeparatorChar);
      Defragment(systemDrive, false);
    }

    public void Defragment(string driveToDefrag, bool optimizeAfterwards)
    {
      // Any context left from an earlier run is stopped and released first, so each run starts
      // with a fresh context.
      Dispose();

      // The working directory is set to the assembly's folder, and the order file is chosen there:
      // the optimize variant when optimizeAfterwards is true.
      Environment.CurrentDirectory = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
      string defragmentOrderfile = "";
      if (optimizeAfterwards)
        defragmentOrderfile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "DefragmentOptimize.MyD");
      else
        defragmentOrderfile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Defragment.MyD");

      // Several drives may be passed joined by '|'; a string starting with a null character is
      // ignored and nothing runs.
      if (!string.IsNullOrEmpty(driveToDefrag) && !driveToDefrag.StartsWith("\0", StringComparison.Ordinal))
      {//only defrag hard disks
        string[] drivesToDefrag = driveToDefrag.Split('|');
        string parameters = string.Empty;
        if (drivesToDefrag != null)
        {
          foreach (string drive in drivesToDefrag)
          {
            // SSD volumes are skipped, so if every listed drive is an SSD the parameter string
            // stays empty and no native context is created.
            if (!IsSSDPath(drive))
            {
              // Each root is normalized to "X: ": "C:\" trims to "C:" and gains a space, and a
              // bare "C" gains ": ". For "C:\|D:\" the parameters become "-v C: -v D: ".
              string drv = drive.TrimEnd('\\');
              if (drv.Length == 1) drv += ": ";
              if (!drv.EndsWith(" ")) drv += " ";

              parameters += "-v " + drv;
            }
          }
          if (parameters != string.Empty)
          {
            IntPtr context = MyDefrag.MydInit();
            if (context != System.IntPtr.Zero)
            {
              // The context is published under the lock before the run so GetProgress and Stop on
              // other threads can reach it while the command line executes.
              lock (_criticalSectionForNativeContext)
              {
                _nativeContext = context;
              }
              MyDefrag.MydRunCommandline(context, parameters + "-r \"" + defragmentOrderfile + "\"");
            }
          }
        }
      }

      // Releases the context once the command line call returns, so GetProgress reports 0
      // afterwards.
      Dispose();
    }

    public string GetRootForResult(MxTrayPlugIn.Result testResult)
    {
      // Only the first character of a root is kept in the id, so the returned root is always of
      // the form "X:\".
      return SettingsIdToRoot(testResult.Id);
    }

    /// <summary>
    /// returns the progress of the currently running defragmentation
    /// </summary>
    /// <returns>e.g. 60,19</returns>
    public double GetProgress()
    {
      double progress = 0;
      bool result = false;
      // MydReplaceMacros writes at most the buffer's capacity of 64 characters.
      StringBuilder buffer = new StringBuilder(64);
      double completePercentageOfThisDisk = 0.0;
      int numberOfAllZones = 0;
      int currentZoneNumber = 0;
      lock (_criticalSectionForNativeContext)
      {
        // Without an active context the macros are not queried and progress stays 0.
        if (_nativeContext != System.IntPtr.Zero)
        {
          string input = "!ZoneCount! !ZoneNumber! !ProgressPercentage!";
          MyDefrag.MydReplaceMacros(_nativeContext, input, buffer, buffer.Capacity);
          result = true;
        }
      }
      if (result)
      {
        string resultString = buffer.ToString();
        // The three macro values are expected as zone count, current zone and the percentage of
        // the current zone; any other count of tokens leaves progress at 0.
        string[] values = resultString.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if ((values != null) && (values.Length == 3))
        {
          for (int i = 0; i < values.Length; i++)
          {
            // Group separators are removed and the culture decimal separator is mapped to the
            // invariant one, so "60,19" in a comma-decimal culture parses as 60.19.
            values[i] = values[i].Replace(_thousendSeparator, String.Empty);
            values[i] = values[i].Replace(_decimalSeparator, System.Globalization.CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);
          }
          try
          {
            // Each zone is a 100/count share of the total: with 4 zones, zone 2 at 50 percent
            // gives 1*100/4 + 50/4 = 25 + 12.5 = 37.5. Non-positive zone values leave progress at
            // 0.
            if (Int32.TryParse(values[0], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out numberOfAllZones)
              && Int32.TryParse(values[1], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out currentZoneNumber)
              && double.TryParse(values[2], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out completePercentageOfThisDisk)
              && currentZoneNumber > 0 && numberOfAllZones > 0)
              progress = (currentZoneNumber - 1) * 100.0 / numberOfAllZones + completePercentageOfThisDisk / numberOfAllZones;
          }
          catch (Exception)
          {

          }
        }
      }

      return progress;
    }

    public void Stop()
    {
      lock (_criticalSectionForNativeContext)
      {
        // A timeout of -1 is passed to the native stop call; without a context Stop does nothing.
        if (_nativeContext != System.IntPtr.Zero)
          MyDefrag.MydStop(_nativeContext, -1);
      }

    }

    public bool IsSSDPath(string TestPath)
    {
      return SSDTestWrapper.IsSSDPath(TestPath);
    }

    public bool IsSSDDevice(int physicalDriveIndex)
    {
      return SSDTestWrapper.IsSSDDevice(physicalDriveIndex);
    }

    /// <summary>
    /// Enumerable with all DriveInfos for all drives in the MxDriveBackup which can be tested for fragmentation.
    /// Please have this in mind when using this method: Each call to this method (and its enumerators) creates new DriveInfos.
    /// So please iterate through the result only once per call.
    /// </summary>
    public System.Collections.Generic.IEnumerable<System.IO.DriveInfo> CheckableDrives
    {
      // Each enumeration opens a new MxDriveBackup, which the using block disposes when iteration
      // ends or the enumerator is disposed.
      get
      {
        using (MxDrivePackage.MxDriveBackup driveBackup = new MxDrivePackage.MxDriveBackup())
          foreach (MxDrivePackage.IHarddisk hardDisk in driveBackup.Harddisks)
            foreach (MxDrivePackage.IPartition partition in hardDisk.Partitions)
            {
              System.IO.DriveInfo driveInfo = null;
              try
              {
                // Partitions with no mount point, or whose mount point DriveInfo rejects, are
                // skipped rather than ending the enumeration.
                if (!string.IsNullOrEmpty(partition.MountPoint))
                  driveInfo = new System.IO.DriveInfo(partition.MountPoint);
              }
              catch
              { }
              // Only drives that are ready, have a nonzero total size and are of fixed type are
              // yielded; removable, network and optical drives are left out.
              if (driveInfo != null &&
                  driveInfo.IsReady &&
                  driveInfo.TotalSize > 0 &&
                  driveInfo.DriveType == System.IO.DriveType.Fixed)
              {
                yield return driveInfo;
              }
            }
      }
    }
    #endregion

    #region internals
    /// <summary>
    /// Drive setting ids are letter character codes, e.g. 67 for 'C', so they stay apart from these
    /// ids 1 and 2.
    /// </summary>
    internal const long SettingsID_Threshold = 1;
    internal const long SettingsID_OptimizeAfterwards = 2;

    internal MxTrayPlugIn.Settings _settings = new MxTrayPlugIn.Settings();
    #endregion

    #region IDisposable Member

    public void Dispose()
    {
      // Stop runs first so an active native run is asked to end before its context is cleaned up.
      Stop();
      IntPtr context = IntPtr.Zero;
      // The context is taken and zeroed under the lock, so only one of several concurrent Dispose
      // calls gets a nonzero context and calls MydCleanup for it; the cleanup itself runs outside
      // the lock.
      lock (_criticalSectionForNativeContext)
      {
        context = _nativeContext;
        _nativeContext = IntPtr.Zero;
      }
      if (context != System.IntPtr.Zero)
      {
        MyDefrag.MydCleanup(context);
      }
    }

    ~MxFragmentation()
    {
      // The finalizer releases a native context the caller never disposed.
      Dispose();
    }
    #endregion
    #region privates
    private readonly object _criticalSectionForNativeContext = new object();
    private IntPtr _nativeContext = IntPtr.Zero;

    private readonly string _thousendSeparator;
    private readonly string _decimalSeparator;

    /// <summary>
    /// tests for each settings change what the new value is to make sure that it is
    /// in a valid range.
    /// </summary>
    private void _settings_SettingsChanged(long id)
    {
      // Only the threshold is range-checked: e.g. -5 becomes 0.0 and 120 becomes 100.0; other
      // settings pass unchanged.
      if (id == SettingsID_Threshold)
      {
        double value = (double)_settings[id];
        if (value < 0)
        {
          _settings.SetValue(id, 0.0);
          return;
        }
        if (value > 100)
        {
          _settings.SetValue(id, 100.0);
          return;
        }
      }
    }

    /// <summary>
    /// returns all the fragmentation plugin results for all found hd's
    /// </summary>
    /// <returns>collection of DefragPluginResults</returns>
    private System.Collections.Generic.IEnumerable<DefragPluginResult> PrivateAnalyze(string drive)
    {
      // Clears any previous context; one context is then created lazily below and reused for every
      // drive in the loop.
      Dispose();

      string parameters = string.Empty;
      System.Collections.Generic.List<DefragPluginResult> toReturn = new System.Collections.Generic.List<DefragPluginResult>();
      foreach (System.IO.DriveInfo info in CheckableDrives)
      {
        string drivepath = info.RootDirectory.ToString();
        // A given drive must match the root string exactly, e.g. "C:\"; a null or empty drive
        // selects all checkable drives.
        if (string.IsNullOrEmpty(drive) || drivepath == drive)
        {
          // Drives that appeared after construction get an enable setting defaulting to true
          // before it is read.
          if (!_settings.ContainsKey(RootToSettingsId(drivepath)))
            _settings.Add(RootToSettingsId(drivepath), RootToSettingsKey(drivepath), true);

          if (_settings.ContainsKey(RootToSettingsId(drivepath)) && _settings[RootToSettingsId(drivepath)] is bool && (bool)_settings[RootToSettingsId(drivepath)])
          {
            // Only the first character of the root is passed, giving e.g. "-v C: ".
            parameters = "-v " + drivepath[0] + ": ";
            bool success = false;
            long FILES202N = 0;
            StringBuilder stringBuilderFILES202N = new StringBuilder(32);
            long FILES200N = 0;
            StringBuilder stringBuilderFILES200N = new StringBuilder(32);
            long FILES212N = 0;
            StringBuilder stringBuilderFILES212N = new StringBuilder(32);
            long FILES210N = 0;
            StringBuilder stringBuilderFILES210N = new StringBuilder(32);
            long BytesPerCluster = 0;
            StringBuilder stringBuilderBytesPerCluster = new StringBuilder(32);
            int outputLength = 5 * 1024 * 1024;
            StringBuilder output = new StringBuilder(outputLength);

            long bytesInPageAndHiberFilesOfSystemDrive = 0;
            long countOfPageAndHiberFilesOfSystemDrive = 0;

            System.Environment.CurrentDirectory = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string analyzeOrderfile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Analyze.MyD");

            lock (_criticalSectionForNativeContext)
            {
              // Creates the context only if none exists, so later drives in the same loop reuse
              // the one from the first drive.
              if (_nativeContext == System.IntPtr.Zero)
              {
                _nativeContext = MyDefrag.MydInit();
              }
              MyDefrag.MydRunCommandline(_nativeContext, parameters + "-r \"" + analyzeOrderfile + "\"");
              // Each macro value is read into its own 32-character buffer after the analyze order
              // file has run.
              MyDefrag.MydReplaceMacros(_nativeContext, "!FILES202N!", stringBuilderFILES202N, stringBuilderFILES202N.Capacity);
              MyDefrag.MydReplaceMacros(_nativeContext, "!FILES200N!", stringBuilderFILES200N, stringBuilderFILES200N.Capacity);
              MyDefrag.MydReplaceMacros(_nativeContext, "!FILES212N!", stringBuilderFILES212N, stringBuilderFILES212N.Capacity);
              MyDefrag.MydReplaceMacros(_nativeContext, "!FILES210N!", stringBuilderFILES210N, stringBuilderFILES210N.Capacity);
              MyDefrag.MydReplaceMacros(_nativeContext, "!BytesPerCluster!", stringBuilderBytesPerCluster, stringBuilderBytesPerCluster.Capacity);
              success = true;
            }
            if (success)
            {
              // Each parse runs only while every earlier one succeeded, so the first failure skips
              // the remaining parses and the drive gets no result.
              string valueString = stringBuilderFILES202N.ToString();
              //helps to get a valid value who is parsable as long with the Globalization.CultureInfo.InvariantCulture
              valueString = valueString.Replace(_thousendSeparator, string.Empty);
              valueString = valueString.Replace(_decimalSeparator, System.Globalization.CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);
              if (!long.TryParse(valueString, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out FILES202N))
                success = false;
            }
            if (success)
            {
              string valueString = stringBuilderFILES200N.ToString();
              //helps to get a valid value who is parsable as long with the Globalization.CultureInfo.InvariantCulture
              valueString = valueString.Replace(_thousendSeparator, string.Empty);
              valueString = valueString.Replace(_decimalSeparator, System.Globalization.CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);
              if (!long.TryParse(valueString, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out FILES200N))
                success = false;
            }
            if (success)
            {
              string valueString = stringBuilderFILES212N.ToString();
              //helps to get a valid value who is parsable as long with the Globalization.CultureInfo.InvariantCulture
              valueString = valueString.Replace(_thousendSeparator, string.Empty);
              valueString = valueString.Replace(_decimalSeparator, System.Globalization.CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);
              if (!long.TryParse(valueString, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out FILES212N))
                success = false;
            }
            if (success)
            {
              string valueString = stringBuilderFILES210N.ToString();
              //helps to get a valid value who is parsable as long with the Globalization.CultureInfo.InvariantCulture
              valueString = valueString.Replace(_thousendSeparator, string.Empty);
              valueString = valueString.Replace(_decimalSeparator, System.Globalization.CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);
              if (!long.TryParse(valueString, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out FILES210N))
                success = false;
            }
            if (success)
            {
              string valueString = stringBuilderBytesPerCluster.ToString();
              //helps to get a valid value who is parsable as long with the Globalization.CultureInfo.InvariantCulture
              valueString = valueString.Replace(_thousendSeparator, string.Empty);
              valueString = valueString.Replace(_decimalSeparator, System.Globalization.CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);
              if (!long.TryParse(valueString, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out BytesPerCluster))
                success = false;
            }

            //subtract the sizes of pagefile and hiberfil from systemDrive to keep the results otherwise static
            if (success && info.RootDirectory.ToString() == System.IO.Path.GetPathRoot(Environment.SystemDirectory + System.IO.Path.DirectorySeparatorChar))
            {
              string systemDrive = info.RootDirectory.ToString();

              string[] pageAndHiberFilePathFileName = new string[] { systemDrive + "pagefile.sys", 
                systemDrive + "hiberfil.sys" };

              foreach (string pageAndHiberFilePath in pageAndHiberFilePathFileName)
              {
                // A file that is missing or cannot be read adds nothing, and the loop goes on to
                // the next one.
                try
                {
                  System.IO.FileInfo fileInfo = new System.IO.FileInfo(pageAndHiberFilePath);
                  if (fileInfo != null && fileInfo.Exists)
                  {
                    bytesInPageAndHiberFilesOfSystemDrive += fileInfo.Length;
                    ++countOfPageAndHiberFilesOfSystemDrive;
                  }
                }
                catch { }
              }
            }
            if (success)
            {

              // Both measures are ratios of FILES210N to FILES210N plus FILES200N and of FILES212N
              // to FILES212N plus FILES202N, after the system-file subtraction. E.g. 50 and 950
              // give 5, 300 and 700 give 30, and the average is 17.5.
              double fileFragmentation = Math.Abs(100.0 * (FILES210N - countOfPageAndHiberFilesOfSystemDrive) / (double)(FILES210N - countOfPageAndHiberFilesOfSystemDrive + FILES200N));
              double freeSpaceFragmentation = Math.Abs(100.0 * (FILES212N - bytesInPageAndHiberFilesOfSystemDrive) / (double)(FILES212N - bytesInPageAndHiberFilesOfSystemDrive + FILES202N));
              double fragmentationPercentage = (fileFragmentation + freeSpaceFragmentation) / 2.0;
              DefragPluginResult result = null;
              // SSDs still get their computed percentage, but always at NoProblem level with a
              // fixed text.
              if (IsSSDPath(drivepath))
              {
                result = new DefragPluginResult(RootToSettingsId(drivepath), MxDefragModuleLanguage.DefragmentNotNecessary, string.Empty, string.Empty, MxTrayPlugIn.Levels.NoProblem, fragmentationPercentage);
              }
              else
              {
                result = new DefragPluginResult(RootToSettingsId(drivepath),
                  string.Format(MxDefragModuleLanguage.FRAGMENTATION_STRING, drivepath, fragmentationPercentage.ToString("F0")),
                  MxDefragModuleLanguage.DEFRAGMENT_STRING,
                  (int)fragmentationPercentage >= (int)(double)_settings[SettingsID_Threshold] ? MxTrayPlugIn.Levels.Critical : MxTrayPlugIn.Levels.NoProblem,
                  fragmentationPercentage);
              }
              toReturn.Add(result);
            }
          }
        }
      }

      // The context is released after all drives are done, so no native state outlives the call.
      Dispose();
      GC.Collect();

      // An empty list is returned as null, which AnalyzeSystemDrive turns into a default result.
      if (toReturn.Count > 0)
        return toReturn;
      return null;
    }

    private static string RootToSettingsKey(string root)
    {
      return string.Format(MxDefragModuleLanguage.SettingsDrive, root ?? string.Empty);
    }

    private static long RootToSettingsId(string root)
    {
      // An empty or null root has no first letter to use as an id, so it throws ArgumentException.
      if (root == null || root.Length == 0)
        throw new ArgumentException();
      // The id is the character code of the first character, e.g. "C:\" gives 67, which
      // SettingsIdToRoot turns back into "C:\".
      return (long)root[0];
    }

    internal static string SettingsIdToRoot(long id)
    {
      return string.Format(@"{0}:\", (char)id);
    }
    #endregion
  }

  /// <summary>
  /// Each public wrapper forwards to the 32- or 64-bit native library by the running process's
  /// pointer size; the attach, message and free imports have no wrapper.
  /// </summary>
  internal static class MyDefrag
  {
    const string DLL32 = "MyDefragDll_32.dll";
    const string DLL64 = "MyDefragDll_64.dll";

    #region private function pointers 32
    [DllImport(DLL32, EntryPoint = "MydInit")]
    static private extern IntPtr MydInit32();
    [DllImport(DLL32, EntryPoint = "MydRunCommandline")]
    static private extern bool MydRunCommandline32(IntPtr Context, [MarshalAs(UnmanagedType.LPTStr)] string CommandLine);
    [DllImport(DLL32, EntryPoint = "MydCleanup")]
    static private extern void MydCleanup32(IntPtr Context);
    [DllImport(DLL32, EntryPoint = "MydAttachWindow")]
    static private extern void MydAttachWindow32(IntPtr Context, IntPtr WindowHandle);
    [DllImport(DLL32, EntryPoint = "MydMessage")]
    static private extern int MydMessage32(IntPtr Context, UInt32 Msg);
    [DllImport(DLL32, EntryPoint = "MydFree")]
    static private extern void MydFree32(IntPtr Stuff);
    [DllImport(DLL32, EntryPoint = "MydReplaceMacros")]
    static private extern void MydReplaceMacros32([In] IntPtr Context, [In, MarshalAs(UnmanagedType.LPTStr)] string Input, [Out, MarshalAs(UnmanagedType.LPTStr)] System.Text.StringBuilder Output, [In] Int32 OutputLength);
    [DllImport(DLL32, EntryPoint = "MydStop")]
    static private extern void MydStop32([In] IntPtr Context, [In] Int32 TimeOut);
    #endregion

    #region private function pointers 64
    [DllImport(DLL64, EntryPoint = "MydInit")]
    static private extern IntPtr MydInit64();
    [DllImport(DLL64, EntryPoint = "MydRunCommandline")]
    static private extern bool MydRunCommandline64(IntPtr ContextStruct, [MarshalAs(UnmanagedType.LPTStr)] string CommandLine);
    [DllImport(DLL64, EntryPoint = "MydCleanup")]
    static private extern void MydCleanup64(IntPtr ContextStruct);
    [DllImport(DLL64, EntryPoint = "MydAttachWindow")]
    static private extern void MydAttachWindow64(IntPtr ContextStruct, IntPtr WindowHandle);
    [DllImport(DLL64, EntryPoint = "MydMessage")]
    static private extern int MydMessage64(IntPtr ContextStruct, UInt32 Msg);
    [DllImport(DLL64, EntryPoint = "MydFree")]
    static private extern void MydFree64(IntPtr Stuff);
    [DllImport(DLL64, EntryPoint = "MydReplaceMacros")]
    static private extern void MydReplaceMacros64([In] IntPtr Context, [In, MarshalAs(UnmanagedType.LPTStr)] string Input, [Out, MarshalAs(UnmanagedType.LPTStr)] System.Text.StringBuilder Output, [In] Int32 OutputLength);
    [DllImport(DLL64, EntryPoint = "MydStop")]
    static extern private void MydStop64([In] IntPtr Context, [In] Int32 TimeOut);
    #endregion

    public static IntPtr MydInit()
    {
      if (Is64)
      {
        return MydInit64();
      }

      return MydInit32();
    }
    public static bool MydRunCommandline(IntPtr Context, string CommandLine)
    {
      if (Is64)
      {
        return MydRunCommandline64(Context, CommandLine);
      }

      return MydRunCommandline32(Context, CommandLine);
    }
    public static void MydCleanup(IntPtr Context)
    {
      if (Is64)
      {
        MydCleanup64(Context);
        return;
      }

      MydCleanup32(Context);
    }
    public static void MydStop(IntPtr Context, int Timeout)
    {
      if (Is64)
      {
        MydStop64(Context, Timeout);
        return;
      }
      
      MydStop32(Context, Timeout);
    }
    public static void MydReplaceMacros(IntPtr Context, string Input, System.Text.StringBuilder Output, int OutputLength)
    {
      if (Is64)
      {
        MydReplaceMacros64(Context, Input, Output, OutputLength);
        return;
      }
      
      MydReplaceMacros32(Context, Input, Output, OutputLength);
    }

    static bool Is64
    {
      get
      {
        // Pointers are 8 bytes only in a 64-bit process, which needs the 64-bit library; a 32-bit
        // process loads the other one.
        return 8 == IntPtr.Size;
      }
    }
  }

  /// <summary>
  /// Extends the tray plug-in result with the fragmentation percentage; the three constructors
  /// mirror the base class ones and only add that value.
  /// </summary>
  public class DefragPluginResult : MxTrayPlugIn.Result
  {
    public DefragPluginResult(long id, string descriptionText, MxTrayPlugIn.Levels level, double fragmentationPercentage)
      : base(id, descriptionText, level)
    {
      FragmentationPercentage = fragmentationPercentage;
    }
    public DefragPluginResult(long id, string descriptionText, string resolveText, MxTrayPlugIn.Levels level, double fragmentationPercentage)
      : base(id, descriptionText, resolveText, level)
    {
      FragmentationPercentage = fragmentationPercentage;
    }
    public DefragPluginResult(long id, string descriptionText, string resolveText, string title, MxTrayPlugIn.Levels level, double fragmentationPercentage)
      : base(id, descriptionText, resolveText, title, level)
    {
      FragmentationPercentage = fragmentationPercentage;
    }

    public double FragmentationPercentage
    {
      get
      {
        return _fragmentationPercentage;
      }
      private set
      {
        _fragmentationPercentage = value;
      }
    }

    private double _fragmentationPercentage;
  }
}
