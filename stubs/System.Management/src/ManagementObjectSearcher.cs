// Stand-in for WMI (see PageFileSettingStore.cs): "SELECT * FROM Win32_PageFileSetting" and its results.
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>
    /// Runs a query of the form "SELECT * FROM Win32_PageFileSetting".
    /// </summary>
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string _queryString;

        public ManagementObjectSearcher(string queryString)
        {
            _queryString = queryString;
        }

        /// <summary>
        /// The saved instances of the queried class.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            Match m = Regex.Match(_queryString ?? string.Empty, @"^\s*SELECT\s+\*\s+FROM\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            if (!m.Success)
                throw new ManagementException("Invalid query");
            if (!string.Equals(m.Groups[1].Value, PageFileSettingStore.ClassName, StringComparison.OrdinalIgnoreCase))
                throw new ManagementException("Invalid class");
            return new ManagementObjectCollection(PageFileSettingStore.Load());
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The instances a query found.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> _objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            _objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return _objects.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }
}
