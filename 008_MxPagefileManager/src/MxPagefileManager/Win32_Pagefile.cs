using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Management;
using System.Common;
using System.Windows.Forms;

namespace MxPagefileManager
{
    /// <summary>
    /// Container class for working with Win32_Pagefile wmi information
    /// </summary>
    class Win32_Pagefile
    {
        private const string _wmiClassName = "Win32_PageFileSetting";
        private const string _wmiGetInstancesQuery = "SELECT * FROM Win32_PageFileSetting";
        private const string _wmiNameSpace = "root\\cimv2";

        /// <summary>
        /// Constructor
        /// </summary>
        public Win32_Pagefile()
        {
        }


        /// <summary>
        /// Gets the current page file settings
        /// </summary>
        /// <param name="action">Callback function for display to the user</param>
        /// <returns>The current page file settings</returns>
        public ReadOnlyCollection<PagefileInfo> GetPropertyValues(PagefileInfo.AskForAllAutomaticSelectionDelegate action)
        {
            List<PagefileInfo> propertyValues = new List<PagefileInfo>();

            using (ManagementObjectSearcher mos = new ManagementObjectSearcher(_wmiGetInstancesQuery))
            {
                using (ManagementObjectCollection moc = mos.Get())
                {
                    // A ManagementException while enumerating ends the loop quietly and returns
                    // the entries read so far, possibly none.
                    try
                    {
                        foreach (ManagementObject mo in moc)
                            propertyValues.Add(new PagefileInfo(mo, action));
                    }
                    catch (ManagementException)
                        { }
                }
            }

            return new ReadOnlyCollection<PagefileInfo>(propertyValues);
        }

        /// <summary>
        /// Save a new list of page file settings
        /// </summary>
        /// <param name="newPagefileSettings">New page file settings</param>
        public void SetPropertyValues(ReadOnlyCollection<PagefileInfo> newPagefileSettings, PagefileInfo.AskForAllAutomaticSelectionDelegate action)
        {
            // The current settings are read before any change, so entries that have disappeared
            // from the new list can be found and deleted.
            ReadOnlyCollection<PagefileInfo> currentlyUsedPagefileSettings = GetPropertyValues(action);

            // If there is no new values, all drives should be autmatic
            if (newPagefileSettings.Count == 0)
            {
                // An empty list means no drive keeps its own setting; every existing entry is
                // deleted and nothing is added.
                SetAllDrivesToAutomaticPagefileSize();
                return;
            }

            // Removal relies on Contains, which uses PagefileInfo equality; entries that are not
            // equal to any new entry are deleted.
            foreach (PagefileInfo e in currentlyUsedPagefileSettings)
            {
                // We found one on a drive we have no more pagefile settings for, remove it
                if (!(newPagefileSettings.Contains(e)))
                    DeleteEntryForDrive(e);
            }

            // Drives still listed but without a pagefile have their entries deleted rather than
            // written with sizes.
            foreach (PagefileInfo e in newPagefileSettings)
            {
                // Drive has a pagefile, add or update its entry
                if (e.HasPageFile)
                    AddOrModifyEntry(e);
                // Pagefile has been removed. Make sure entry is deleted
                else
                    DeleteEntryForDrive(e);
            }
        }

        /// <summary>
        /// Add a new or modify an existing Win32_Pagefile entry
        /// </summary>
        /// <param name="entry">Win32_Pagefile property information</param>
        public static void AddOrModifyEntry(PagefileInfo entry)
        {
            ManagementClass pagefileClass = new ManagementClass(_wmiNameSpace, _wmiClassName, null);

            // CreateInstance followed by Put writes the entry for this Name, whether or not one
            // already exists for the drive.
            ManagementObject pagefileObject = pagefileClass.CreateInstance();
            
            // Add parameter values
            pagefileObject["Name"] = Path.Combine(entry.DriveRoot, "pagefile.sys");
            // The sizes are written exactly as they stand in the entry, with no range check here.
            pagefileObject["InitialSize"] = entry.InitialSize;
            pagefileObject["MaximumSize"] = entry.MaximumSize;

            pagefileObject.Put();
        }

        public static void DeleteEntryForDrive(PagefileInfo entry)
        {
            using (ManagementObjectSearcher mos = new ManagementObjectSearcher(_wmiGetInstancesQuery))
            using (ManagementObjectCollection moc = mos.Get())
            foreach (ManagementObject mo in moc)
            {
                // Matching is by prefix without regard to case, so "C:\" matches
                // "c:\pagefile.sys"; every entry under that root is deleted.
                string s = mo["Name"].ToString();
                // Is it the current drive root
                if (s.ToUpper().StartsWith(entry.DriveRoot.ToUpper()))
                    mo.Delete();
            }
        }


        /// <summary>
        /// Remove all pagefiles and sets them to automatic
        /// </summary>
        public static void SetAllDrivesToAutomaticPagefileSize()
        {
            // Deleting every Win32_PageFileSetting entry leaves no per-drive settings behind.
            using (ManagementObjectSearcher mos = new ManagementObjectSearcher(_wmiGetInstancesQuery))
            using (ManagementObjectCollection moc = mos.Get())
            foreach (ManagementObject mo in moc)
                mo.Delete();
        }
    }
}
