/*
 * Drives an enumerable task one MoveNext per Process call, so a Dispatcher can interleave long
 * work with other jobs. When the enumeration ends or throws, the task and enumerator are disposed
 * and the outcome goes to the callback, or is rethrown when none was given. An ITask can change
 * the state after each step, which the Dispatcher reads to decide whether to grant extra steps.
 */
namespace System.Common.Core
{
    using System.Collections;

    public class Machine : IProcess, IDisposable
    {
        private IEnumerable _task;
        private IEnumerator _enumerator;
        private EventHandler<TEventArgs<Exception>> _callback = null;
        private MachineState _state;

        public Machine(IEnumerable task) : this(task, MachineState.Lazy, null) { }
        
        public Machine(IEnumerable task, MachineState state) : this(task, state, null) { }

        public Machine(IEnumerable task, MachineState state, EventHandler<TEventArgs<Exception>> callback)
        {
            if (task == null)
                throw new ArgumentNullException("task");

            _task = task;
            _enumerator = _task.GetEnumerator();
            _callback = callback;
            _state = state;
        }

        /// <summary>
        /// Turns true once the enumerator is cleared, either by Dispose or by the end of the task.
        /// </summary>
        public bool IsReady { get { return _enumerator == null; } }

        public void Dispose()
        {
            if (_enumerator != null)
            {
                if (_enumerator is IDisposable)
                    ((IDisposable)_enumerator).Dispose();
                _enumerator = null;
            }

            if (_task != null)
            {
                if (_task is IDisposable)
                    ((IDisposable)_task).Dispose();

                _task = null;
            }
        }

        public void Process()
        {
            if (_enumerator != null)
            {
                var result = false;
                Exception buffer = null;
                try
                {
                    result = _enumerator.MoveNext();
                }
                catch (Exception e)
                {
                    // An exception here leaves result false, so a failing step ends the task just
                    // like a finished one.
                    buffer = e;
                }
                if (!result)
                {
                    Exception error2 = null;
                    var task = _task;
                    // Cleared before calling Dispose so the task is disposed only once, here,
                    // where its exception can be caught.
                    _task = null;
                    if (task is IDisposable)
                        try
                        {
                            ((IDisposable)task).Dispose();
                        }
                        catch (Exception e)
                        {
                            error2 = e;
                        }

                    Dispose();

                    if (_callback != null)
                        _callback(task, new TEventArgs<Exception>(buffer != null ? buffer : error2));
                    else if (buffer != null)
                        throw buffer;
                    else if (error2 != null)
                        throw error2;
                }
                else if (_task is ITask)
                {
                    var task = (ITask)_task;
                    if (task.OverrideMachineState != _state)
                         _state = task.OverrideMachineState;
                }
            }
        }

        internal MachineState State { get { return _state; } }
    }

    public enum MachineState
    {
        Lazy,
        Busy, Waiting = Lazy, Running = Busy
    }
}
