/*
 * Holds one signal (a value plus an error) and raises SignalSet on every assignment. It raises
 * SignalChanged only when the new signal compares unequal to the old one, using the supplied
 * compare function or else the signal's own CompareTo.
 */
using System;
using System.Runtime.CompilerServices;

namespace System.Common.Core
{
    public class ChannelReadWriteT<T> : IChannelReadWriteT<T>
    {
        private ISignalT<T> _signal;
        public delegate int CompareFunction(ISignalT<T> thisSignal, ISignalT<T> otherSignal);
        private CompareFunction _compareFunction;
        public ChannelReadWriteT(ISignalT<T> signal, CompareFunction compareFunction)
        {
            _signal = signal;
            _compareFunction = compareFunction;
        }
        public ChannelReadWriteT() : this(new SignalT<T>(), null) { }
        public ChannelReadWriteT(T value) : this(new SignalT<T>(value), null) { }
        public ChannelReadWriteT(T value, String error) : this(new SignalT<T>(value, error), null) { }
        public ChannelReadWriteT(T value, String error, CompareFunction compareFunction) : this(new SignalT<T>(value, error), compareFunction) { }
        public ISignalT<T> SourceT
        {
            set
            {
                // A null signal is refused before anything is stored or raised.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                var oldSignal = _signal;
                _signal = value;
                // Handlers run synchronously on the setting thread and already see the new signal
                // stored; SignalSet always fires before SignalChanged.
                SignalSet(_signal, EventArgs.Empty);
                if (_compareFunction != null)
                {
                    if (_compareFunction(_signal, oldSignal) != 0)
                    {
                        SignalChanged(_signal, EventArgs.Empty);
                    }
                }
                else
                {
                    if (_signal.CompareTo(oldSignal) != 0)
                    {
                        SignalChanged(_signal, EventArgs.Empty);
                    }
                }
            }
        }
        /// <summary>
        /// Replaces the value and keeps the current error; SourceError does the reverse, and both
        /// go through SourceT.
        /// </summary>
        public T SourceValueT { set { SourceT = new SignalT<T>(value, SignalError); } }
        public String SourceError { set { SourceT = new SignalT<T>(SignalValueT, value); } }
        public ISignalT<T> SignalT { get { return _signal; } }
        public T SignalValueT { get { return SignalT.ValueT; } }
        public ISignal Signal { get { return SignalT; } }
        public object SignalValue { get { return Signal.Value; } }
        public String SignalError { get { return Signal.Error; } }
        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event EventHandler SignalSet = (sender, e) => { };
        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event EventHandler SignalChanged = (sender, e) => { };
    }
}
