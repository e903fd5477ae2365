// Stand-in for WMI (see PageFileSettingStore.cs): the class Win32_PageFileSetting in root\cimv2.
namespace System.Management
{
    /// <summary>
    /// A WMI class; only root\cimv2:Win32_PageFileSetting is known.
    /// </summary>
    public class ManagementClass
    {
        public ManagementClass(string scope, string path, ObjectGetOptions options)
        {
            if (!string.Equals(scope, PageFileSettingStore.NameSpace, StringComparison.OrdinalIgnoreCase))
                throw new ManagementException("Invalid namespace");
            if (!string.Equals(path, PageFileSettingStore.ClassName, StringComparison.OrdinalIgnoreCase))
                throw new ManagementException("Invalid class");
        }

        /// <summary>
        /// A new, unsaved instance of the class.
        /// </summary>
        public ManagementObject CreateInstance()
        {
            return new ManagementObject();
        }
    }

    /// <summary>
    /// Options for getting a class (none are used).
    /// </summary>
    public class ObjectGetOptions
    {
    }

    /// <summary>
    /// An error reported by WMI.
    /// </summary>
    public class ManagementException : SystemException
    {
        public ManagementException(string message)
            : base(message)
        {
        }
    }
}
