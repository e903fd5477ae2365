using MxTrayPlugIn;
using System;
using System.Common.Scripting;
using System.Reflection;
using System.Threading;

namespace DefragHost
{
    /// <summary>
    /// Example host, standing in for the tray host: loads the plug-in (first argument: the path of
    /// MxDefragModule.dll) the way the tray host does, analyses the drives, defragments the first
    /// critical one and polls its progress every Interval until it is ready.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            var assembly = Assembly.LoadFrom(args.Length > 0 ? args[0] : "MxDefragModule.dll");
            var plugIn = (InputPlugIn)new Producer().Invoke(assembly, PlugIn.InvokeFullMethodName, null);
            Console.WriteLine("{0}: {1}", plugIn.Name, plugIn.Description);
            foreach (var setting in plugIn.Settings)
                Console.WriteLine("  [{0}] {1} = {2}", setting.Key, plugIn.Settings.NameOf(setting.Key), setting.Value);
            Console.WriteLine("Interval: {0}", plugIn.Interval.Actual);

            Result critical = null;
            foreach (var result in plugIn.ExecuteTest() ?? new Result[0])
            {
                Print(result);
                if (critical == null && result.Level == Levels.Critical)
                    critical = result;
            }
            if (critical != null)
            {
                Print(plugIn.ExecuteResolve(critical));
                for (var ready = false; !ready; )
                {
                    // Like a timer of the host, which sees a change of the interval at once.
                    var start = DateTime.Now;
                    while (DateTime.Now - start < plugIn.Interval.Actual)
                        Thread.Sleep(100);
                    foreach (var result in plugIn.ExecuteTest() ?? new Result[0])
                    {
                        Print(result);
                        ready |= result.Level == Levels.Information;
                    }
                }
                Console.WriteLine("Interval: {0}", plugIn.Interval.Actual);
            }
            ((IDisposable)plugIn).Dispose();
        }

        static void Print(Result result)
        {
            Console.WriteLine("{0} [{1}] {2} {3}", result.Level, result.Id, result.DescriptionText, result.ResolveText);
        }
    }
}
