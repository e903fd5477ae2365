/*
 * Tests the Runner base class and the Log writer. TestRunner supplies the two hooks a Runner
 * needs. RunUI runs a job at once. ProcessMessageLoop queues a job on the worker dispatcher on its
 * first call, and ends the run once that job has set WorkerRan. A second test compiles and runs a
 * separate program whose worker thread throws, and checks that the exception reaches the log
 * before the process exits. The last test checks Log's newest-first order and its byte cap.
 */
namespace System.Common.Tests
{
    using System.CodeDom.Compiler;
    using System.Common.Core;
    using System.Common.Logging;
    using System.Common.Running;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using Microsoft.CSharp;
    using Xunit;

    public class RunnerTests
    {
        private class TestRunner : Runner
        {
            /// <summary>
            /// Set by the job queued on the worker dispatcher, which shows that the worker thread
            /// ran it.
            /// </summary>
            public readonly ManualResetEvent WorkerRan = new ManualResetEvent(false);
            public int Loops;

            public TestRunner(string log) : base(log) { }

            protected override void RunUI(Job action) { action(); }

            protected override void ProcessMessageLoop()
            {
                // Loops++ == 0 holds only on the first call, so the job is queued once.
                if (Loops++ == 0) WorkerDispatcher.Add(() => WorkerRan.Set());
                Logger.WriteLine("loop " + Loops);
                // WaitOne(0) polls without blocking; the loop keeps being called until End stops
                // it.
                if (WorkerRan.WaitOne(0)) End();
            }
        }

        [Fact]
        public void RunnerRunsWorkerAndUiLoopUntilEnd()
        {
            // The folder in this path is not created by the test.
            var log = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "runner.log");
            var runner = new TestRunner(log);
            var thread = new Thread(runner.Run);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromSeconds(20)));
            Assert.True(runner.WorkerRan.WaitOne(0));
            var lines = File.ReadAllLines(log);
            // Newest lines come first: the start message is last and the finish message is first.
            Assert.EndsWith("started.", lines[lines.Length - 1]);
            Assert.EndsWith("finished.", lines[0]);
            Directory.Delete(Path.GetDirectoryName(log), true);
        }

        [Fact]
        public void RunnerLogsAnUnhandledExceptionBeforeTheProcessEnds()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The program is compiled next to a copy of System.Common.dll, so mono can load the
            // Runner base class when it starts.
            File.Copy(typeof(Runner).Assembly.Location, Path.Combine(dir, "System.Common.dll"));
            var exe = Path.Combine(dir, "failing.exe");
            // The program's loop starts a thread that throws and then sleeps forever, so only the
            // unhandled exception can end the process.
            var result = new CSharpCodeProvider().CompileAssemblyFromSource(
                new CompilerParameters(new[] { typeof(Runner).Assembly.Location }, exe) { GenerateExecutable = true },
                "class R : System.Common.Running.Runner {\n" +
                "  R(string log) : base(log) { }\n" +
                "  protected override void RunUI(System.Common.Core.Job action) { action(); }\n" +
                "  protected override void ProcessMessageLoop() {\n" +
                "    new System.Threading.Thread(() => { throw new System.InvalidOperationException(\"thread failed\"); }).Start();\n" +
                "    System.Threading.Thread.Sleep(-1); }\n" +
                "  static void Main(string[] args) { new R(args[0]).Run(); } }\n");
            Assert.False(result.Errors.HasErrors);
            var log = Path.Combine(dir, "failing.log");
            // mono runs the program with the log path as its only argument, and the process must
            // end within 20 seconds.
            using (var process = Process.Start(new ProcessStartInfo("mono", exe + " " + log) { UseShellExecute = false, RedirectStandardError = true }))
                Assert.True(process.WaitForExit(20000));
            Assert.Contains("thread failed", File.ReadAllText(log));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void LogWritesNewestFirstWithinItsCap()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var file = Path.Combine(dir, "sub", "test.log");
            var dispatcher = new Dispatcher();
            // A log capped at 300 bytes, which writes through the given dispatcher.
            var log = new Log(file, dispatcher, 300);
            log.WriteLine("first");
            log.WriteLine("second");
            // In this test a line reaches the file only after a pause and a dispatcher cycle.
            Thread.Sleep(600);
            dispatcher.Process();
            var lines = File.ReadAllLines(file);
            Assert.EndsWith("second", lines[0]);
            Assert.EndsWith("first", lines[1]);

            for (int i = 0; i < 4; i++)
            {
                // Each line adds 40 x characters, so together with the earlier lines they pass 300
                // bytes. The file must still stay within the cap and keep the newest line at the
                // top.
                log.WriteLine("line " + i + new string('x', 40));
                Thread.Sleep(600);
                dispatcher.Process();
            }
            Assert.True(new FileInfo(file).Length <= 300);
            Assert.Contains("line 3", File.ReadAllLines(file)[0]);
            Directory.Delete(dir, true);
        }
    }
}
