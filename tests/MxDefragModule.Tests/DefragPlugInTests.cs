namespace MxDefragModule.Tests
{
    using MxTrayPlugIn;
    using System;
    using System.Common.Scripting;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using Xunit;

    /// <summary>
    /// The plug-in as the tray host joins it (Producer.Invoke of PlugIn.InvokeFullMethodName),
    /// over a loop drive of the tests' own and the engine stand-in (stubs/mydefrag).
    /// </summary>
    public class DefragPlugInTests : IClassFixture<LoopDrive>
    {
        // Engine values giving 100*30/(30+70) = 30 % of the files and 100*50/(50+50) = 50 % of the
        // free space, so 40 % fragmentation; zone 2 of 4 at 50 % gives a progress of 37.5 %.
        static readonly string[] Fragmented = { "FILES200N=70", "FILES210N=30", "FILES202N=50", "FILES212N=50", "BytesPerCluster=4096", "ZoneCount=4", "ZoneNumber=2", "ProgressPercentage=50" };
        const long Threshold = 1, OptimizeAfterwards = 2;

        readonly LoopDrive _drive;

        public DefragPlugInTests(LoopDrive drive)
        {
            _drive = drive;
            _drive.Values(Fragmented);
            File.Delete(_drive.Log);
        }

        static InputPlugIn Attach()
        {
            // The worker takes the caller's culture, so that progress reads "37.5".
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            var assembly = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(typeof(DefragPlugInTests).Assembly.Location), "MxDefragModule.dll"));
            return (InputPlugIn)new Producer().Invoke(assembly, PlugIn.InvokeFullMethodName, null);
        }

        static long DriveId(InputPlugIn plugIn)
        {
            return plugIn.Settings.Single(s => s.Key > OptimizeAfterwards).Key;
        }

        /// <summary>
        /// Analyses, queues the defragmentation of the drive, whose engine run then lasts until it is
        /// stopped or the values change, and waits until the engine got its command line.
        /// </summary>
        Result StartDefrag(InputPlugIn plugIn)
        {
            var critical = plugIn.ExecuteTest().Single();
            _drive.Values(Fragmented.Concat(new[] { "Seconds=600" }).ToArray());
            var result = plugIn.ExecuteResolve(critical);
            for (var i = 0; i < 100 && !(File.Exists(_drive.Log) && File.ReadAllText(_drive.Log).Contains("Defragment")); i++)
                Thread.Sleep(100);
            return result;
        }

        [Fact]
        public void AnalysisIsCriticalAtOrAboveTheThresholdAndNoProblemBelow()
        {
            var plugIn = Attach();
            try
            {
                plugIn.Settings.SetValue(Threshold, 40.0);
                var result = plugIn.ExecuteTest().Single();
                Assert.Equal(Levels.Critical, result.Level);
                Assert.Equal(DriveId(plugIn), result.Id);
                Assert.Equal(40.0, ((DefragPluginResult)result).FragmentationPercentage);
                Assert.False(String.IsNullOrEmpty(result.ResolveText));
                Assert.Contains("Analyze.MyD", File.ReadAllText(_drive.Log));

                plugIn.Settings.SetValue(Threshold, 41.0);
                Assert.Equal(Levels.NoProblem, plugIn.ExecuteTest().Single().Level);
            }
            finally
            {
                ((IDisposable)plugIn).Dispose();
            }
        }

        [Fact]
        public void ADriveSwitchedOffGetsNoResultAndTheThresholdIsClamped()
        {
            var plugIn = Attach();
            try
            {
                plugIn.Settings.SetValue(Threshold, -5.0);
                Assert.Equal(0.0, plugIn.Settings[Threshold]);
                plugIn.Settings.SetValue(Threshold, 150.0);
                Assert.Equal(100.0, plugIn.Settings[Threshold]);

                plugIn.Settings.SetValue(DriveId(plugIn), false);
                Assert.Null(plugIn.ExecuteTest());
                Assert.False(File.Exists(_drive.Log));
            }
            finally
            {
                ((IDisposable)plugIn).Dispose();
            }
        }

        [Fact]
        public void DefragmentReportsProgressThenReadyOnceAndRestoresTheInterval()
        {
            var plugIn = Attach();
            try
            {
                var original = plugIn.Interval.Actual;
                plugIn.Settings.SetValue(OptimizeAfterwards, true);
                var started = StartDefrag(plugIn);
                Assert.Equal(Levels.Warning, started.Level);
                Assert.Contains("0.0", started.DescriptionText);
                Assert.Contains("DefragmentOptimize.MyD", File.ReadAllText(_drive.Log));

                var progress = plugIn.ExecuteTest().Single();
                Assert.Equal(Levels.Warning, progress.Level);
                Assert.Contains("37.5", progress.DescriptionText);
                Assert.Equal(TimeSpan.FromSeconds(1), plugIn.Interval.Actual);

                // The engine's run ends; the next test reports ready once, then analyses again.
                _drive.Values(Fragmented);
                Result ready = null;
                for (var i = 0; i < 100 && (ready = plugIn.ExecuteTest().Single()).Level == Levels.Warning; i++)
                    Thread.Sleep(100);
                Assert.Equal(Levels.Information, ready.Level);
                Assert.Equal(started.Id, ready.Id);
                Assert.Equal(original, plugIn.Interval.Actual);
                Assert.Equal(Levels.Critical, plugIn.ExecuteTest().Single().Level);
            }
            finally
            {
                ((IDisposable)plugIn).Dispose();
            }
        }

        [Fact]
        public void DisposeStopsTheRunningEngineAndEndsTheWorker()
        {
            var plugIn = Attach();
            StartDefrag(plugIn);
            Assert.Equal(Levels.Warning, plugIn.ExecuteTest().Single().Level);

            // Dispose stops the engine's run (600 s) and joins the worker.
            Assert.True(Task.Run(() => ((IDisposable)plugIn).Dispose()).Wait(TimeSpan.FromSeconds(30)));
        }

        [Fact]
        public void DisposeEndsTheWorkerWhileASecondDefragWaitsForTheNextTest()
        {
            var plugIn = Attach();
            var critical = plugIn.ExecuteTest().Single();
            plugIn.ExecuteResolve(critical);
            plugIn.ExecuteResolve(critical);
            // The first engine run ends at once; the second defrag then waits for the test that
            // reports the first ready.
            Thread.Sleep(2000);
            Assert.True(Task.Run(() => ((IDisposable)plugIn).Dispose()).Wait(TimeSpan.FromSeconds(30)));
        }
    }
}
