// Stand-in for Windows Management Instrumentation (WMI), which Mono does not implement: it keeps the
// instances of the one class MxPagefileManager uses, Win32_PageFileSetting (Name, InitialSize and
// MaximumSize as UInt32), in a text file, so that the next start reads what was saved. The folder is
// named by the environment variable WMI_STUB_DIR (default: <local application data>/System.Management.Stub).
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace System.Management
{
    /// <summary>
    /// The file that holds the Win32_PageFileSetting instances, one a line: Name, InitialSize, MaximumSize (tab-separated).
    /// </summary>
    internal static class PageFileSettingStore
    {
        internal const string NameSpace = "root\\cimv2";
        internal const string ClassName = "Win32_PageFileSetting";
        internal static readonly string[] PropertyNames = { "Name", "InitialSize", "MaximumSize" };

        private static string FilePath
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("WMI_STUB_DIR");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "System.Management.Stub");
                return Path.Combine(folder, ClassName + ".txt");
            }
        }

        /// <summary>
        /// Reads every saved instance.
        /// </summary>
        internal static List<ManagementObject> Load()
        {
            List<ManagementObject> instances = new List<ManagementObject>();
            string path = FilePath;
            if (!File.Exists(path))
                return instances;

            foreach (string line in File.ReadAllLines(path))
            {
                string[] fields = line.Split('\t');
                if (fields.Length != 3)
                    continue;
                ManagementObject mo = new ManagementObject();
                mo["Name"] = fields[0];
                mo["InitialSize"] = UInt32.Parse(fields[1], CultureInfo.InvariantCulture);
                mo["MaximumSize"] = UInt32.Parse(fields[2], CultureInfo.InvariantCulture);
                instances.Add(mo);
            }
            return instances;
        }

        /// <summary>
        /// Writes the instance, replacing a saved one of the same Name (the key, without regard to case).
        /// </summary>
        internal static void Put(ManagementObject instance)
        {
            string name = instance["Name"] as string;
            if (string.IsNullOrEmpty(name))
                throw new ManagementException("Invalid object path: the key property Name is not set.");

            List<ManagementObject> instances = Load();
            instances.RemoveAll(mo => SameName(mo, name));
            ManagementObject saved = new ManagementObject();
            saved["Name"] = name;
            saved["InitialSize"] = Convert.ToUInt32(instance["InitialSize"] ?? 0U, CultureInfo.InvariantCulture);
            saved["MaximumSize"] = Convert.ToUInt32(instance["MaximumSize"] ?? 0U, CultureInfo.InvariantCulture);
            instances.Add(saved);
            Save(instances);
        }

        /// <summary>
        /// Removes the saved instance of that Name.
        /// </summary>
        internal static void Delete(ManagementObject instance)
        {
            string name = instance["Name"] as string;
            List<ManagementObject> instances = Load();
            if (instances.RemoveAll(mo => SameName(mo, name)) == 0)
                throw new ManagementException("Not found");
            Save(instances);
        }

        private static bool SameName(ManagementObject mo, string name)
        {
            return string.Equals((string)mo["Name"], name, StringComparison.OrdinalIgnoreCase);
        }

        private static void Save(List<ManagementObject> instances)
        {
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            List<string> lines = new List<string>();
            foreach (ManagementObject mo in instances)
                lines.Add(string.Format(CultureInfo.InvariantCulture, "{0}\t{1}\t{2}", mo["Name"], mo["InitialSize"], mo["MaximumSize"]));
            File.WriteAllLines(path, lines.ToArray());
        }
    }
}
