/*
 * Declares the signal and channel contracts plus general delegate types used across this
 * namespace, and one internal channel that accepts untyped signals. ChannelReadWrite funnels each
 * untyped write through Source into the typed SourceT setter of its ChannelReadWriteT<object>
 * base, so both of its setters end up in one place. ITask lets an enumerable task report a machine
 * state after each step.
 */
namespace System.Common.Core
{
    using System.Collections;
    using System.Collections.Generic;

    public interface IParent : IEnumerable<object>
    {
        void Add(string name, object item);
    }

    public delegate ReturnType Function<ReturnType>();
    public delegate ReturnType Function<ReturnType, ParamType>(ParamType value);
    public delegate void Job();
    public delegate void Job<ParamType>(ParamType value);

    public interface IProcess
    {
        void Process();
    }

    public interface ISignal : IComparable
    {
        Object Value { get; }
        String Error { get; }
    }

    public interface ISignalT<T> : ISignal, IComparable<ISignalT<T>>
    {
        T ValueT { get; }
    }

    public interface IChannelRead
    {
        ISignal Signal { get; }
        Object SignalValue { get; }
        String SignalError { get; }
        event EventHandler SignalSet;
        event EventHandler SignalChanged;
    }

    public interface IChannelReadT<T> : IChannelRead
    {
        ISignalT<T> SignalT { get; }
        T SignalValueT { get; }
    }

    public interface IChannelReadWrite : IChannelRead
    {
        ISignal Source { set; }
        Object SourceValue { set; }
        String SourceError { set; }
    }

    public interface IChannelReadWriteT<T> : IChannelReadT<T>, IChannelRead
    {
        ISignalT<T> SourceT { set; }
        T SourceValueT { set; }
        String SourceError { set; }
    }
    
    internal class ChannelReadWrite : ChannelReadWriteT<object>, IChannelReadWrite
    {        
        public ISignal Source 
        {
            set
            {
                // A null signal is rejected; otherwise its Value and Error are copied into a new
                // SignalT<object> before reaching SourceT.
                if (value == null) throw new ArgumentNullException();
                this.SourceT = new SignalT<object>(value.Value, value.Error);
            }
        }

        public object SourceValue
        {
            // Pairs the new value with the current SignalError, so setting only the value keeps
            // whatever error the channel already shows.
            set { this.Source = new SignalT<object>(value, this.SignalError); }
        }
    }

    public interface ITask : IEnumerable, IDisposable
    {
        MachineState OverrideMachineState { get; }
    }
}
