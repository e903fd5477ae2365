/*
 * Runs an application on two threads. The calling thread runs a UI loop that pumps messages and a
 * GUI dispatcher, and a background thread runs a worker dispatcher. Run nests its steps so each
 * wraps the next: lock hook, log file, exception logging, worker start, UI hook and finally the UI
 * loop. Two events keep the threads in step: Run waits until the worker loop is starting, and the
 * worker waits until the UI loop has begun. End stops the UI loop, after which the worker is told
 * to end and is joined.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.IO;
using System.Common.Core;
using System.Common.Extensions;
using System.Common.Logging;

namespace System.Common.Running
{
    public abstract class Runner : IDisposable
    {
        private Boolean _guiEnd;
        private Dispatcher _guiDispatcher;
        private long _guiLatency = TimeSpan.FromMilliseconds(100.0).Ticks;
        private ManualResetEvent _guiRun = new ManualResetEvent(false);

        private volatile Boolean _workerEnd;
        private Dispatcher _workerDispatcher;
        private long _workerLatency = TimeSpan.FromMilliseconds(10).Ticks;
        private ManualResetEvent _workerRun = new ManualResetEvent(false);
        private Log _logger;
        private readonly String _logFilename;
        private readonly long _maxLogFileSize = long.MinValue;
        /// <summary>
        /// Overrides must call the given action; otherwise _guiRun is never set and Run hangs
        /// joining a worker that is still waiting for it.
        /// </summary>
        protected abstract void RunUI(Job action);
        protected abstract void ProcessMessageLoop();
        public virtual void Dispose() { }
        public Runner() : this(null, long.MinValue) { }
        public Runner(String logFilename) : this(logFilename, long.MinValue) { }
        public Runner(String logFilename, long maxLogFileSize)
        {
            _guiDispatcher = new Dispatcher(GuiLatency);
            _logFilename = logFilename;
            _maxLogFileSize = maxLogFileSize;
        }
        public void Run()
        {
            RunLock(() =>
            {
                RunLog(() =>
                {
                    RunExceptionHandler(() =>
                    {
                        RunWorker(() =>
                        {
                            RunUI(() =>
                            {
                                RunUILoop();
                            });
                        });
                    });
                });
            });
        }
        protected virtual void RunLock(Job action)
        {
            action();
        }
        private void RunLog(Job action)
        {
            var logFileName = _logFilename;
            if (String.IsNullOrEmpty(logFileName))
            {
                // Without a file name, the log goes next to the entry assembly, so App.exe logs to
                // App.log.
                logFileName = Path.ChangeExtension(Assembly.GetEntryAssembly().Location, ".log");
            }
            using (var logger = new Log(logFileName, _guiDispatcher, _maxLogFileSize))
            {
                // Logger is null until this point, so nothing can log before Run gets here.
                _logger = logger;
                var currentAssembly = Assembly.GetEntryAssembly();
                Logger.WriteLineDirect(Path.GetFileName(currentAssembly.Location) + " [" + currentAssembly.GetName().Version.ToString() + "] started.");
                action();
                Logger.WriteLineDirect(Path.GetFileName(currentAssembly.Location) + " [" + currentAssembly.GetName().Version.ToString() + "] finished.");
                Logger.Flush(); //flushing for good
            }
        }
        private void RunExceptionHandler(Job action)
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                try
                {
                    Logger.WriteLineDirect(e.ExceptionObject as Exception);
                    Logger.Flush(); // the process may end right after this handler
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            };
            try
            {
                action();
                // Makes one more pass of the GUI dispatcher after the UI loop has ended and the
                // worker has been joined.
                _guiDispatcher.Process();
            }
            catch (Exception ex)
            {
                Logger.WriteLineDirect(ex);
            }
        }
        private void RunWorker(Job action)
        {
            var workerThread = new Thread(RunWorkerCreate);
            // A background thread does not keep the process alive on its own.
            workerThread.IsBackground = true;//with unhandled complete
            workerThread.Priority = ThreadPriority.Normal;//worker priority
            workerThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            workerThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            workerThread.Start();
            // Blocks until the worker loop is starting, so WorkerDispatcher is already set when
            // the UI runs.
            _workerRun.WaitOne();

            action();

            _workerEnd = true;
            workerThread.Join();
        }
        private void RunUILoop()
        {
            _guiRun.Set();

            var stopWatch = new Stopwatch();
            while (!_guiEnd)
            {
                stopWatch.Reset();
                stopWatch.Start();
                try
                {
                    ProcessMessageLoop();
                    _guiDispatcher.Process();
                }
                catch (Exception ex)
                {
                    Logger.WriteLineDirect(ex);
                }
                stopWatch.Stop();
                // Paces the loop: with a 100 ms latency and a 30 ms pass, the thread sleeps 70 ms;
                // a pass longer than the latency starts the next one at once.
                var waitTime = GuiLatency - stopWatch.Elapsed;
                if (waitTime > TimeSpan.Zero)
                {
                    Thread.Sleep(waitTime);
                }
            }
        }
        protected void End() { _guiEnd = true; }
        private void RunWorkerCreate()
        {
            var workerDispatcher = new Dispatcher(WorkerLatency);
            _workerDispatcher = workerDispatcher;
            RunWorkerInit(() =>
            {
                RunWorkerLoop();
            });
        }
        /// <summary>
        /// Runs on the worker thread; overrides must call action, or _workerRun is never set and
        /// Run waits forever.
        /// </summary>
        protected virtual void RunWorkerInit(Job action)
        {
            action();
        }
        private void RunWorkerLoop()
        {
            _workerRun.Set();
            _guiRun.WaitOne();

            var stopWatch = new Stopwatch();
            while (!_workerEnd)
            {
                stopWatch.Reset();
                stopWatch.Start();
                try
                {
                    _workerDispatcher.Process();
                }
                catch (Exception ex)
                {
                    Logger.WriteLine(ex);
                }
                stopWatch.Stop();
                var waitTime = WorkerLatency - stopWatch.Elapsed;
                if (waitTime > TimeSpan.Zero)
                {
                    Thread.Sleep(waitTime);
                }
            }
            _workerRun.Reset();
        }
        protected Dispatcher GuiDispatcher { get { return _guiDispatcher; } }
        protected Dispatcher WorkerDispatcher { get { return _workerDispatcher; } }
        protected Log Logger { get { return _logger; } }
        protected TimeSpan GuiLatency
        {
            // Ticks are read and written with Interlocked, so the two threads never see a torn
            // 64-bit value.
            get { return TimeSpan.FromTicks(Interlocked.Read(ref _guiLatency)); }
            set { Interlocked.Exchange(ref _guiLatency, value.Ticks); }
        }
        protected TimeSpan WorkerLatency
        {
            get { return TimeSpan.FromTicks(Interlocked.Read(ref _workerLatency)); }
            set { Interlocked.Exchange(ref _workerLatency, value.Ticks); }
        }
    }
}
