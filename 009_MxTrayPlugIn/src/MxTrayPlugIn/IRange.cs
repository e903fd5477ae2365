/*
 * A contract for a value with current, default, minimum and maximum settings, plus events for
 * value changes and sets.
 */
using System;
using System.Runtime.InteropServices;

namespace MxTrayPlugIn
{
	[ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRange<T>
	{
		T Actual { get; set; }
		T Default { get; }
		T Minimum { get; }
		T Maximum { get; }

		event EventHandler ValueChanged;
		event EventHandler ValueSet;
	}
}
