/*
 * Runs a cooperative loop where each Process call first runs every registered cyclic entry once.
 * It then spends the rest of the Latency budget on extra steps for busy machines and on one-shot
 * jobs. Cyclic entries and one-shot jobs live in separate collections, each guarded by its own
 * lock, so other threads can add work while a cycle runs. Nested dispatchers registered as cyclic
 * entries have their latency capped to the parent's.
 */
namespace System.Common.Core
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Threading;

    public class Dispatcher : IProcess
    {
        private EventHandler PreProcessEvent = (e, a) => { };
        private EventHandler PostProcessEvent = (e, a) => { };
        
        private List<object> _cycleJobs = new List<object>();
        private Queue<Job> _jobs = new Queue<Job>();
        private object _criticalSectionCyclicJobs = new object();
        private object _criticalSectionSingleJobs = new object();
        
        /// <summary>
        /// Kept as a boxed object so Interlocked.Exchange can swap the whole TimeSpan atomically;
        /// the getter exchanges the field with itself only to read it.
        /// </summary>
        private object _latencyTimeSpan = TimeSpan.FromMilliseconds(100);

        public Dispatcher() : this(TimeSpan.FromMilliseconds(100)) { }

        public Dispatcher(TimeSpan latency)
        {
            _latencyTimeSpan = latency;
        }

        public void AddCyclic(IProcess process)
        {
            if (process == null) throw new ArgumentNullException("process");
            CommitLatency(process);
            lock(_criticalSectionCyclicJobs)
                _cycleJobs.Add(process);
        }

        public void AddCyclic(Job job)
        {
            if (job == null) throw new ArgumentNullException("job");
            lock (_criticalSectionCyclicJobs)
                _cycleJobs.Add(job);
        }

        public void RemoveCyclic(IProcess process)
        {
            if (process == null) throw new ArgumentNullException("process");
            lock (_criticalSectionCyclicJobs)
            {
                // AddCyclic allows duplicates and Remove takes only the first match, so an entry
                // added twice needs two removals; an absent entry throws.
                if (!_cycleJobs.Contains(process)) throw new ArgumentOutOfRangeException("process");
                _cycleJobs.Remove(process);
            }
        }

        public void RemoveCyclic(Job job)
        {
            if (job==null)throw new ArgumentNullException("job");
            lock (_criticalSectionCyclicJobs)
            {
                // Delegates compare equal by target and method, so a new Job wrapping the same
                // method and instance removes the registered one.
                if (!_cycleJobs.Contains(job)) throw new ArgumentOutOfRangeException("job");
                _cycleJobs.Remove(job);
            }
        }

        public void Add(Job job)
        {
            if (job == null) throw new ArgumentNullException("job");
            lock (_criticalSectionSingleJobs)
                _jobs.Enqueue(job);
        }
        
        public TimeSpan Latency
        {
            get { return (TimeSpan)Interlocked.Exchange(ref _latencyTimeSpan, _latencyTimeSpan); }
            set { Interlocked.Exchange(ref _latencyTimeSpan, value); }
        }
        
        public event EventHandler PreProcess
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { PreProcessEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { PreProcessEvent -= value; }
        }

        public event EventHandler PostProcess
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { PostProcessEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { PostProcessEvent -= value; }
        }
        
        public void Process()
        {
            var stopWatch = Stopwatch.StartNew();
            PreProcessEvent.Invoke(this, EventArgs.Empty);

            var machines = new Queue<Machine>();
            var current = new List<object>();
            // Runs over a copy so entries can add or remove cyclic work, including the
            // RemoveCyclic below, without breaking the enumeration.
            lock (_criticalSectionCyclicJobs)
                foreach (var item in _cycleJobs)
                    current.Add(item);

            foreach (var item in current)
                if (item is Job)
                {
                    ((Job)item).Invoke();
                }
                else if (item is IProcess)
                {
                    CommitLatency(item);
                    ((IProcess)item).Process();
                    // A finished machine leaves the cycle; a Busy one also gets extra steps in the
                    // time left, while a Lazy one gets only this single step per call.
                    if (item is Machine)
                    {
                        var machine = (Machine)item;
                        if (machine.IsReady)
                            RemoveCyclic(machine);
                        else if (machine.State == MachineState.Busy)
                            machines.Enqueue(machine);
                    }
                }

            var oneMore = true;
            // For example, with 100 ms latency and 30 ms spent above, about 70 ms remain for
            // queued machine steps and one-shot jobs; if the cyclic pass used up the budget, none
            // run this call.
            while (Latency - stopWatch.Elapsed > TimeSpan.Zero && (oneMore || machines.Count > 0))
            {
                if (machines.Count > 0)
                {
                    var machine = machines.Dequeue();
                    machine.Process();
                    // A machine that finishes here stays in the cyclic list until the next call,
                    // where its IsReady check removes it.
                    if (!machine.IsReady)
                        machines.Enqueue(machine);
                }
                oneMore = ProcessOneJob();
            }

            PostProcessEvent.Invoke(this, EventArgs.Empty);
            stopWatch.Stop();
        }

        /// <summary>
        /// Runs the job outside the lock so other threads can keep enqueuing; returns true only if
        /// jobs were still waiting after this one was taken.
        /// </summary>
        private bool ProcessOneJob()
        {
            var result = false;
            Job job = null;
            lock (_criticalSectionSingleJobs)
                if (_jobs.Count > 0)
                {
                    job = _jobs.Dequeue();
                    result = _jobs.Count > 0;
                }
            if (job != null)
                job();
            return result;
        }

        private void CommitLatency(Object item)
        {
            if (item is Dispatcher)
            {
                var dispatcher = (Dispatcher)item;
                if (dispatcher.Latency > this.Latency) dispatcher.Latency = this.Latency;
            }
        }
    }
}
