/*
 * Runs a defragmenter as a tray plug-in. The constructor starts a worker thread that creates the
 * MxFragmentation instance, publishes its settings and the stop, defrag and analyse delegates,
 * sets _initial, and then pumps a Dispatcher until _exit is set. Every public member that needs
 * those objects waits on _initial first. ExecuteResolve queues a defrag job and replaces the
 * reported Interval with a short one. ExecuteTest reports either the progress of that defrag, its
 * completion, or a fresh analysis run on the worker thread. Dispose stops the instance, ends the
 * worker and restores the original interval.
 */
using MxDefragModule.Properties;
using MxTrayPlugIn;
using System;
using System.Collections.Generic;
using System.Common.Core;
using System.Threading;

namespace MxDefragModule
{
    class DefragPlugIn : InputPlugIn, IDisposable
    {
        /// <summary>
        /// Guards _actualInterval, which the worker thread and the caller's thread (through
        /// _analyse) both replace, and which Interval reads.
        /// </summary>
        Object _criticalSectionForInterval = new Object();
        /// <summary>
        /// Re-entrancy flag that lets the Changed handler ignore the change it makes itself.
        /// </summary>
        Boolean _internal = false;
        /// <summary>
        /// Set only by Dispose; ends the dispatch loop and abandons a defrag job still waiting for
        /// its turn.
        /// </summary>
        ManualResetEvent _exit = new ManualResetEvent(false);
        /// <summary>
        /// Set by the worker once _settings and the delegates exist; until then Settings,
        /// ExecuteResolve, ExecuteTest and Dispose block.
        /// </summary>
        ManualResetEvent _initial = new ManualResetEvent(false);
        /// <summary>
        /// Schedule used while no defrag is running; it is restored after a defrag is reported
        /// ready and on Dispose.
        /// </summary>
        readonly Interval _originalInterval;
        Interval _actualInterval;
        System.Threading.Thread _defragThread;
        Settings _settings;
        Job<Result> _doDefrag;
        Job _doStop;
        Function<IEnumerable<Result>> _analyse;

        public string Authenticate(string identify)
        {
            return null;
        }

        public string Description
        {
            get { return MxDefragModuleLanguage.PlugInDescription; }
        }

        public string Name
        {
            get { return MxDefragModuleLanguage.ModuleTitle; }
        }

        public Boolean SharedExecution
        {
            get { return false; }
        }

        public Settings Settings
        {
            get { _initial.WaitOne(); return _settings; }
        }

        public Result ExecuteResolve(Result result)
        {
            _initial.WaitOne();
            // Only queues the job, so the returned result always shows 0.0 progress at Warning
            // level for the root derived from result.Id; later ExecuteTest calls report the real
            // progress.
            _doDefrag.Invoke(result);
            return new Result(result.Id, String.Format(MxDefragModuleLanguage.DefragProgress, Convert.ToDouble(0).ToString("F1"), MxFragmentation.SettingsIdToRoot(result.Id)), Levels.Warning);
        }

        public IEnumerable<Result> ExecuteTest()
        {
            _initial.WaitOne();
            // Runs on the caller's thread and may block until a queued analysis job has finished
            // on the worker.
            return _analyse.Invoke();
        }

        public Interval Interval
        {
            get { lock (_criticalSectionForInterval) return _actualInterval; }
        }

        public DefragPlugIn()
        {
            // The third value is the Maximum that the short interval in _doDefrag carries over.
            _originalInterval = new Interval(TimeSpan.FromDays(7), TimeSpan.FromDays(1), TimeSpan.FromDays(30));
            _actualInterval = _originalInterval;
            _defragThread = new Thread(DefragThreadProc);
            _defragThread.Name = Name + "_worker";
            // Copies the creating thread's cultures so work on the worker uses the same culture.
            _defragThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            _defragThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            _defragThread.Start();
        }

        private void DefragThreadProc()
        {
            // The instance is used from this thread and is disposed when the loop ends after
            // _exit.
            using (var instance = new MxFragmentation())
            {
                var dispatcher = new Dispatcher();
                // Published before _initial is set, so the Settings getter never returns it unset.
                _settings = instance._settings;
                _doStop = _doStop ?? new Job(delegate
                {
                    instance.Stop();
                });

                CreateAnalyseAndDefragFunction(instance, dispatcher);

                // Releases every caller blocked on _initial.
                _initial.Set();
                // Pumps queued jobs on this thread, checking _exit every 50 ms.
                while (!_exit.WaitOne(50, false))
                {
                    dispatcher.Process();
                }
            }
        }

        private void CreateAnalyseAndDefragFunction(MxFragmentation instance, Dispatcher dispatcher)
        {
            // Allows one defrag at a time; it is set again only from _analyse, on the caller's
            // thread, so a job blocked here can be released. Dispose (_exit) drops a waiting job.
            var canDefrag = new ManualResetEvent(true);
            var criticalSection = new Object();
            var defragInProgress = false;
            // Int64.MinValue means no defrag is recorded; otherwise this holds the Id of the last
            // started defrag, kept after it finishes until _analyse reports it ready.
            var defragID = Int64.MinValue;

            _doDefrag = new Job<Result>(delegate(Result result)
            {
                dispatcher.Add(new Job(delegate
                {
                    // Index 0 means _exit was signaled first, so the job is dropped without
                    // defragmenting.
                    if (WaitHandle.WaitAny(new WaitHandle[] { _exit, canDefrag }) == 0)
                        return;
                    // Makes the next queued defrag wait until _analyse has reported this one
                    // ready.
                    canDefrag.Reset();
                    lock (criticalSection)
                    {
                        defragInProgress = true;
                        defragID = result.Id;
                    }

                    lock (_criticalSectionForInterval)
                    {
                        // Saves the current Actual value so it survives the swap to the short
                        // interval.
                        _originalInterval.Actual = _actualInterval.Actual;
                        // While a defrag runs, the host gets an interval built from zero and one
                        // second that keeps the original Maximum.
                        _actualInterval = new Interval(TimeSpan.Zero, TimeSpan.FromSeconds(1), _originalInterval.Maximum);
                        _actualInterval.Changed += new EventHandler(_actualInterval_Changed);
                    }

                    instance.Defragment(MxFragmentation.SettingsIdToRoot(result.Id),
                        (Boolean)instance._settings[2L]);

                    lock (criticalSection)
                    {
                        // defragID stays set, so the next _analyse reports this defrag as ready.
                        defragInProgress = false;
                    }
                }));
            });

            _analyse = new Function<IEnumerable<Result>>(delegate
            {
                var RetVal = (List<Result>)null;
                var defragging = Int64.MinValue;
                lock (criticalSection)
                    defragging = defragID;
                // Three cases: a defrag is running (progress), a defrag has finished (ready), or
                // none is recorded (analysis). For example, after the defrag for Id 5 ends, one
                // call returns a single Information result for 5, and the next call runs Analyze.
                if (defragging != Int64.MinValue)
                {
                    RetVal = new List<Result>();
                    if (defragInProgress)
                    {
                        RetVal.Add(new Result(defragging,
                            String.Format(MxDefragModuleLanguage.DefragProgress,
                            instance.GetProgress().ToString("F1"),
                            MxFragmentation.SettingsIdToRoot(defragging)), Levels.Warning));
                    }
                    else
                    {
                        RetVal.Add(new Result(defragging,
                            String.Format(MxDefragModuleLanguage.DefragReady,
                            MxFragmentation.SettingsIdToRoot(defragging)), Levels.Information));
                        // Restores the schedule, clears the Id and releases canDefrag, in that
                        // order, so a waiting defrag can start.
                        lock (_criticalSectionForInterval)
                        {
                            _actualInterval = _originalInterval;
                        }
                        lock (criticalSection)
                            defragID = Int64.MinValue;
                        canDefrag.Set();
                    }
                }
                else
                {
                    var sync = new ManualResetEvent(false);
                    // Analysis runs on the worker thread that owns the instance, and the caller
                    // waits on sync. A null from Analyze leaves RetVal null.
                    dispatcher.Add(new Job(delegate
                    {
                        var tmp = instance.Analyze();
                        if (tmp != null)
                        {
                            RetVal = new List<Result>();
                            foreach (var t in tmp)
                                RetVal.Add((Result)t);
                        }
                        sync.Set();
                    }));
                    sync.WaitOne();
                    sync.Close();
                }
                return RetVal;
            });
        }

        private void _actualInterval_Changed(object sender, EventArgs e)
        {
            // Returns at once for the nested Changed that the assignment below raises.
            if (_internal)
            {
                return;
            }
            // Copies a change the host makes to Actual into the original interval, then forces
            // Actual back to zero while the defrag runs.
            _originalInterval.Actual = _actualInterval.Actual;
            try { _internal = true; _actualInterval.Actual = TimeSpan.Zero; }
            finally { _internal = false; }
        }

        public void Dispose()
        {
            if (_defragThread != null)
            {
                // Waits so that _doStop exists before it is invoked.
                _initial.WaitOne();
                // Stops the instance before setting _exit and joining, so a running Defragment can
                // return and the loop can see _exit.
                _doStop.Invoke();
                _exit.Set();
                _defragThread.Join();
                // Clearing the field makes any later call, such as the one from the finalizer, do
                // nothing.
                _defragThread = null;
                lock (_criticalSectionForInterval)
                    _actualInterval = _originalInterval;
            }
        }

        ~DefragPlugIn()
        {
            Dispose();
        }
    }
}
