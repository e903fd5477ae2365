/*
 * Event arguments carrying one read-only value of type T, fixed at construction.
 */
using System;

namespace System.Common.Core
{
    public class TEventArgs<T> : EventArgs
    {
        private T _value;

        public TEventArgs(T value)
        {
            _value = value;
        }

        public T Value
        {
            get
            {
                return _value;
            }
        }
    }
}
