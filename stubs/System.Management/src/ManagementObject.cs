// Stand-in for WMI (see PageFileSettingStore.cs): one Win32_PageFileSetting instance.
using System.Collections.Generic;

namespace System.Management
{
    /// <summary>
    /// A Win32_PageFileSetting instance: its properties by name, written by Put and removed by Delete.
    /// </summary>
    public class ManagementObject
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        internal ManagementObject()
        {
            foreach (string name in PageFileSettingStore.PropertyNames)
                _properties[name] = null;
        }

        /// <summary>
        /// Gets or sets a property; a name the class does not have throws, as WMI does.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                object value;
                if (!_properties.TryGetValue(propertyName, out value))
                    throw new ManagementException("Not found");
                return value;
            }
            set
            {
                if (!_properties.ContainsKey(propertyName))
                    throw new ManagementException("Not found");
                _properties[propertyName] = value;
            }
        }

        /// <summary>
        /// Saves the instance (creates it, or updates the one with the same Name).
        /// </summary>
        public void Put()
        {
            PageFileSettingStore.Put(this);
        }

        /// <summary>
        /// Removes the saved instance.
        /// </summary>
        public void Delete()
        {
            PageFileSettingStore.Delete(this);
        }
    }
}
