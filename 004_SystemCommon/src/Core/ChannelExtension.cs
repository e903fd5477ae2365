/*
 * Compares two typed signals by value and then by error text; a zero result means the signals
 * count as the same.
 */
using System;

namespace System.Common.Core
{
    public static class ChannelExtension
    {
        /// <summary>
        /// Null signals and null values come first. Non-null values use IComparable&lt;T&gt; when
        /// the value implements it, arrays are compared element by element, and any other pair of
        /// values counts as equal. A zero from the values becomes -1 if the error strings differ.
        /// </summary>
        public static Int32 Comparer<T>(ISignalT<T> thisSignal, ISignalT<T> otherSignal)
        {
            var result = 0;
            if (thisSignal != null)
            {
                if (otherSignal != null)
                {
                    if (thisSignal.ValueT != null)
                    {
                        if (otherSignal.ValueT != null)
                        {
                            if (thisSignal.ValueT is IComparable<T>)
                            {
                                result = ((IComparable<T>)(Object)thisSignal.ValueT).CompareTo(otherSignal.ValueT);
                            }
                            else
                            {
                                var thisArray = (Object)thisSignal.ValueT as Array;
                                var otherArray = (Object)otherSignal.ValueT as Array;
                                if (thisArray != null && otherArray != null)
                                {
                                    // Arrays of the same length are compared in order until an
                                    // element differs, so [1,2] against [1,3] gives -1 at index 1.
                                    // An element that is not IComparable stops the loop with the
                                    // result so far, and different lengths always give -1.
                                    if (thisArray.Length == otherArray.Length)
                                    {
                                        for (int i = 0; i < thisArray.Length; i++)
                                        {
                                            var thisItem = (thisArray.GetValue(i)) as IComparable;
                                            if (thisItem == null) { break; }
                                            result = thisItem.CompareTo(otherArray.GetValue(i));
                                            if (result != 0) { break; }
                                        }
                                    }
                                    else
                                    {
                                        result = -1;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A non-null value against a null one also yields -1, the same sign as
                            // the reverse case below, so only whether the result is zero carries
                            // meaning.
                            result = -1;
                        }
                    }
                    else
                    {
                        if (otherSignal.ValueT != null)
                        {
                            result = -1;
                        }
                        else
                        {
                            result = 0;
                        }
                    }
                    if (result == 0)
                    {
                        // Strings are compared by value, so a null error and an empty error count
                        // as different.
                        if (thisSignal.Error != otherSignal.Error)
                        {
                            result = -1;
                        }
                    }
                }
                else
                {
                    result = 1;
                }
            }
            else
            {
                if (otherSignal != null)
                {
                    result = -1;
                }
                else
                {
                    result = 0;
                }
            }
            return result;
        }
    }
}
