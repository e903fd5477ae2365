/*
 * Event arguments that carry a single read-only value of any type, set once at construction.
 */
using System;

namespace MxTrayPlugIn
{
	public class EventArgs<T> : EventArgs
	{
		private T _value;

		public EventArgs(T value)
		{
			_value = value;
		}

		public T Value
		{
			get { return (_value); }
		}
	}
}
