/*
 * Keeps named child objects in a dictionary and enumerates them. Process calls Process on each
 * child that implements IProcess, in the dictionary's enumeration order.
 */
using System.Collections;
using System.Collections.Generic;

namespace System.Common.Core
{
	public class Parent : IParent, IEnumerable<object>, IProcess
	{
		public void Add(string name, object item)
		{
			// Dictionary.Add throws ArgumentException for a name already added.
			_items.Add(name, item);
		}

		IEnumerator<object> IEnumerable<object>.GetEnumerator()
		{
			foreach (var item in _items.Values)
			{
				yield return item;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return ((IEnumerable<object>)this).GetEnumerator();
		}

		public virtual void Process()
		{
			foreach (var item in this)
			{
				if (item is IProcess)
				{
					((IProcess)item).Process();
				}
			}
		}

		private Dictionary<string, object> _items = new Dictionary<string, object>();
	}
}
