/*
 * Tells through the native SSDTest.dll whether a physical drive is an SSD. IsSSDPath uses it to
 * decide whether a path lies on a partition of such a drive, matching the path case-insensitively
 * by prefix against each mounted partition.
 */
using MxDrivePackage;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MxDefragModule
{
    static class SSDTestWrapper
    {
        [DllImport("SSDTest.dll")]
        static extern int SSDTest(Int32 DriveNumber, Int32 Flags);

        [DllImport("SSDTest.dll")]
        static extern int GetSSDTestResultText([MarshalAs(UnmanagedType.LPStr)] StringBuilder ResultText, Int32 Size);

        public static Boolean IsSSDDevice(Int32 PhysicalDeviceIndex)
        {
            // Calls the native test with flag 1 and treats only a result of 1 as an SSD.
            return SSDTest(PhysicalDeviceIndex, 1) == 1;
        }

        public static Boolean IsSSDPath(String PathString)
        {
            using (var drives = new MxDriveBackup())
            {
                foreach (var disk in drives.Harddisks)
                {
                    // Errors from one disk or partition are swallowed so the search goes on. A
                    // null PathString throws in the inner try and, like "no match", ends in false.
                    try
                    {
                        if (IsSSDDevice(disk.PhysicalDeviceIndex))
                        {
                            foreach (var p in disk.Partitions)
                            {
                                try
                                {
                                    if (!String.IsNullOrEmpty(p.MountPoint))
                                    {
                                        String pathString = PathString.ToLower();
                                        String mountpoint = p.MountPoint.ToLower();
                                        // Plain prefix test: "C:\Data" becomes "c:\data", which
                                        // starts with the mount point "c:\" and returns true.
                                        if (pathString.StartsWith(mountpoint))
                                        {
                                            return true;
                                        }
                                    }
                                }
                                catch
                                { }
                            }
                        }
                    }
                    catch { }
                }
            }
            return false;
        }
    }
}
