/*
 * Pairs a value with error text, which a constructor rejects when it is null. Comparison orders by
 * value first and then by error text.
 */
using System;

namespace System.Common.Core
{
	public class SignalT<T> : ISignalT<T>
	{
		public SignalT(T value, string error)
		{
			if (error == null)
			{
				throw new ArgumentNullException("error");
			}
			_value = value;
			_error = error;
		}

		public SignalT() : this(default(T), string.Empty)
		{
		}

		public SignalT(T value) : this(value, string.Empty)
		{
		}

		public T ValueT { get { return _value; } }
		public object Value { get { return _value; } }
		public string Error { get { return _error; } }

		/// <summary>
		/// A null other gives 1, as do unequal values that are not comparable. For example, equal
		/// ints with errors "" and "x" fall through to the string comparison, giving a negative
		/// result.
		/// </summary>
		public int CompareTo(ISignalT<T> other)
		{
			int result = 1;
			if (other != null)
			{
				if (ValueT is IComparable<T>)
				{
					result = ((IComparable<T>)ValueT).CompareTo(other.ValueT);
				}
				else if (ValueT is IComparable)
				{
					result = ((IComparable)ValueT).CompareTo(other.ValueT);
				}
				else if (Object.Equals(this.ValueT, other.ValueT))
				{
					result = 0;
				}
				if (result == 0)
				{
					result = Error.CompareTo(other.Error);
				}
			}
			return result;
		}

		public int CompareTo(object obj)
		{
			return CompareTo(obj as ISignalT<T>);
		}

		private string _error;
		private T _value = default(T);
	}
}
