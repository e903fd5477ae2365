/*
 * Stores typed settings keyed by numeric id, each with a name, a current value and the default it
 * was added with. Add registers or replaces an entry, while SetValue only changes an existing one
 * and requires the same runtime type. Every access to the dictionary runs under one private lock,
 * and both change events fire after that lock is released, SettingsChanged first. Enumeration
 * hands out a snapshot in ascending id order.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;

namespace MxTrayPlugIn
{
	[ComVisible(false)]
	public interface ISettings : IEnumerable<KeyValuePair<long, object>>
	{
		// setter method
		void SetValue(long id, object value);

		// query methods
		bool ContainsKey(long id);
		string NameOf(long id);
		object DefaultValue(long id);

		// getter method
		object this[long id] { get; }

		event EventHandler<EventArgs<long>> SettingChanged;
	}

	[ComVisible(true)]
	public class Settings : ISettings
	{
    #region Setting class
		/// <summary>
		/// Holds one entry; only the constructor sets the default, so writes through SetValue leave
		/// Default unchanged.
		/// </summary>
		private class Setting
		{
			readonly private object _default;
			private object _value;
			private string _name;

			public Setting(string Name, object Value)
			{
				_name = Name;
				_default = Value;
				_value = Value;
			}

			public object SetValue { set { _value = value; } get { return _value; } }
			public string Name { get { return _name; } }
			public object Value { get { return _value; } }
			public object Default { get { return _default; } }
		}
    #endregion

		/// <summary>
		/// Starts with an empty handler, so it is invoked without a null check and cannot become
		/// null when subscribers remove themselves.
		/// </summary>
		private EventHandler<EventArgs<long>> _settingChanged = (q, r) => { };
		public event EventHandler<EventArgs<long>> SettingChanged
		{
			// Synchronized locks the instance itself, not _criticalSection, while the handler list
			// is rebuilt.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _settingChanged += value; }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _settingChanged -= value; }
		}

		public delegate void SettingsChangedHandler(long id);
		private SettingsChangedHandler _settingsChanged = (q) => { };
    public event SettingsChangedHandler SettingsChanged
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { _settingsChanged += value; }

      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { _settingsChanged -= value; }
    }

		private SortedDictionary<long, Setting> _settings = new SortedDictionary<long, Setting>();
		private object _criticalSection = new object();

		public void SetValue(long id, object value)
		{
			lock (_criticalSection)
			{
				if (_settings.ContainsKey(id) == false) throw (new ArgumentOutOfRangeException("id"));
				// Types must match exactly: with an int stored, passing 5L throws, and a null
				// value throws from GetType.
				if (_settings[id].Value.GetType() != value.GetType()) throw (new ArgumentException("type invalid","value"));
				_settings[id].SetValue = value;
			}

			// Raised outside the lock, so handlers run without holding _criticalSection.
			_settingsChanged(id);
			_settingChanged(this, new EventArgs<long>(id));
		}

		public void Add(long id, string name, object value)
		{
			lock (_criticalSection)
			{
				// An existing id must keep its type; replacing the Setting also resets its default
				// to the new value.
				if (_settings.ContainsKey(id) == true)
				{
					if (_settings[id].Value.GetType() != value.GetType()) throw (new ArgumentException("type invalid", "value"));
				}
				_settings[id] = new Setting(name, value);
			}

			_settingsChanged(id);
			_settingChanged(this, new EventArgs<long>(id));
		}

		public bool ContainsKey(long id)
		{
			bool containsKeyRetorn;
			lock (_criticalSection)
			{
				containsKeyRetorn = _settings.ContainsKey(id);
			}

			return (containsKeyRetorn);
		}

		public string NameOf(long id)
		{
			string nameOfRetorn;
			lock (_criticalSection)
			{
				// Unknown ids throw ArgumentOutOfRangeException here, as they do in DefaultValue
				// and the indexer.
				if (_settings.ContainsKey(id) == false) throw (new ArgumentOutOfRangeException("id"));
				nameOfRetorn = _settings[id].Name;
			}

			return (nameOfRetorn);
		}

		public object DefaultValue(long id)
		{
			object defaultValueRetorn;

			lock (_criticalSection)
			{
				if (_settings.ContainsKey(id) == false) throw (new ArgumentOutOfRangeException("id"));
				defaultValueRetorn = _settings[id].Default;
			}

			return (defaultValueRetorn);
		}

		public object this[long id]
		{
			get
			{
				object item;
				lock (_criticalSection)
				{
					if (_settings.ContainsKey(id) == false) throw (new ArgumentOutOfRangeException("id"));
					item = _settings[id].Value;
				}

				return (item);
			}
		}

		public IEnumerator<KeyValuePair<long, object>> GetEnumerator()
		{
			// Copies the pairs under the lock so callers iterate outside it; later changes do not
			// appear in an enumeration already running.
			List<KeyValuePair<long, object>> tByEnumerator = new List<KeyValuePair<long, object>>();

			lock (_criticalSection)
			{
				foreach (KeyValuePair<long, Setting> kvp in _settings)
				{
					tByEnumerator.Add(new KeyValuePair<long, object>(kvp.Key, kvp.Value.Value));
				}
			}

			return (tByEnumerator.GetEnumerator());
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return (this.GetEnumerator());
		}
  }
}
