/*
 * Exposes a file as a drive letter through a kernel virtual-disk driver and removes it again on
 * Dispose. The constructor calls Mount. Mount picks the first free drive letter and checks that
 * the letter's device path is not already open. It then checks that the driver's device object
 * exists, links the letter to that object, and sends the driver the file name through a device
 * control call. Dispose calls UnMount once it succeeds. UnMount locks the volume, tells the driver
 * to close the file, dismounts and unlocks it, and then removes the drive-letter link. Both paths
 * notify the shell of the added or removed drive. If any step of Mount fails, the link it created
 * is removed and the exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using MxDrivePackage.Systeminternal;
using SystemApiWrapper;
using WindowsFunctions = SystemApiWrapper.WindowsFunctions;

namespace MxDrivePackage
{
    /// <summary>
    /// Represents a virtual drive consisting of a file mounted as a file system driver.
    /// </summary>
    public class VirtualDrive : IDisposable
    {
        #region Windows-specific code

        /// <summary>
        /// Mount and UnMount combine these with CTL_CODE using the same access and method. The open
        /// and close codes therefore differ only in the function number and must match what the
        /// driver expects.
        /// </summary>
        private const uint FILE_DEVICE_FILE_DISK = 0x00008000;
        private const uint IOCTL_FILE_DISK_OPEN_FILE_CMD = 0x800;
        private const uint IOCTL_FILE_DISK_CLOSE_FILE_CMD = 0x801;

        /// <summary>
        /// Holds a root path such as "B:\". UnMount rebuilds the device path and the link name from
        /// its first character.
        /// </summary>
        private readonly string _mountPoint;
        /// <summary>
        /// Is set only after UnMount succeeds, so a Dispose whose unmount threw can be called
        /// again.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Creates an instance of VirtualDrive, which maps the given file into the windows file system.
        /// </summary>
        /// <param name="filename">The file to be mounted first.</param>
        public VirtualDrive(string filename)
        {
            // Runs before the file name check, so on Unix the PlatformNotSupportedException comes
            // first. An empty file name throws ArgumentNullException, the same as null.
            if(IsUnix) throw new PlatformNotSupportedException();
            if(string.IsNullOrEmpty(filename)) throw new ArgumentNullException("filename");

            _mountPoint = Mount(filename);
        }

        /// <summary>
        /// Performs an file dismount from the virtual device, so the belonging file can be accessed directly again.
        /// </summary>
        public void Dispose()
        {
            // Set after UnMount returns. If UnMount throws, the flag stays false and the drive may
            // still be mounted.
            if(!_disposed)
            {
                UnMount();
                _disposed = true;
            }
        }

        /// <summary>
        /// Maps a file to the windows file system.
        /// </summary>
        /// <param name="filename">The filename of the file to be mounted.</param>
        private string Mount(string filename)
        {
            IntPtr device = IntPtr.Zero;
            IntPtr pOpenFileInformation = IntPtr.Zero;

            //find free drive letter
            var usedDriveLetters = new List<char>();
            // The list starts with all 26 letters, and every letter that DriveInfo reports is
            // removed from it. What remains are the free letters, in alphabetical order.
            for(char driveLetter = 'A'; driveLetter <= 'Z'; driveLetter++)
            {
                usedDriveLetters.Add(driveLetter);
            }
            DriveInfo[] drives = DriveInfo.GetDrives();
            if(drives != null)
            {
                foreach(DriveInfo drive in drives)
                {
                    // A drive's RootDirectory prints as, for example, "C:\", so index 0 is its
                    // letter. Removing a letter that is not in the list does nothing.
                    usedDriveLetters.Remove(drive.RootDirectory.ToString()[0]);
                }
            }
            if(usedDriveLetters.Count == 0)
            {
                throw new DrivePackageException(DrivePackageStatus.MountDriveCouldNotOpen);
            }
            // For example, with drives A, C and D present, 'B' is chosen. That gives the mount
            // point "B:\", the device path "\\.\B:", letter number 1 and the object name
            // "\Device\VirtualDisk_U\VirtualDisk_U1".
            char curDriveLetter = usedDriveLetters[0];
            string mountPoint = curDriveLetter + ":\\";
            string DM2deviceName = @"\\.\" + curDriveLetter + ":";
            int curDriveLetterNumber = curDriveLetter - 'A';
            bool linkDefined = false;

            try
            {
                try
                {
                    device = WindowsFunctions.CreateFile(DM2deviceName, NativeFileAccess.ReadAttributes | NativeFileAccess.ReadControl | NativeFileAccess.Synchronize,
                                                         NativeFileShareMode.FILE_SHARE_READ | NativeFileShareMode.FILE_SHARE_WRITE, IntPtr.Zero,
                                                         NativeCreateFileDisposition.OpenExisting, NativeCreateFileFlagsAndAttributes.NoBuffering,
                                                         IntPtr.Zero);

                    // If the letter's device path can already be opened, something answers to it,
                    // so the mount stops. The handle is still closed in the finally block below.
                    if (WindowsFunctions.IsValidHandle(device)) 
                    {
                        throw new DrivePackageException(DrivePackageStatus.MountDriveAlreadyExists, new Exception(mountPoint));
                    }

                    string objectFileName = string.Format(@"\Device\VirtualDisk_U\VirtualDisk_U{0}", curDriveLetterNumber);

                    IntPtr hRootDevice = IntPtr.Zero;
                    try
                    {
                        //open the kernel device object to avoid 'drive not ready' messages during the device creation
                        NativeObjectAttributes oaAttributes = new NativeObjectAttributes(objectFileName, NativeObjectFlags.OBJ_KERNEL_HANDLE | NativeObjectFlags.OBJ_CASE_INSENSITIVE, IntPtr.Zero);
                        NativeIoStatusBlock ioStatus;
                        long buffer = 0;

                        WindowsFunctions.NtCreateFile(
                            out hRootDevice, NativeFileAccess.ReadAttributes | NativeFileAccess.ReadControl | NativeFileAccess.Synchronize,
                            ref oaAttributes, out ioStatus, ref buffer,
                            NativeFileAttributes.Normal, NativeFileShareMode.FILE_SHARE_READ | NativeFileShareMode.FILE_SHARE_WRITE,
                            NativeNtCreateFileDisposition.OPEN, NativeNtCreateOptions.FILE_OPEN_REPARSE_POINT | NativeNtCreateOptions.FILE_SYNCHRONOUS_IO_NONALERT | NativeNtCreateOptions.FILE_WRITE_THROUGH, IntPtr.Zero, 0);
                    }
                    finally
                    {
                        // Runs whether or not NtCreateFile throws. An invalid handle means the
                        // driver's device object for this letter is not there, so the mount fails
                        // with MountDriveCouldNotOpen. A valid handle is only a probe and is
                        // closed right away.
                        if (!WindowsFunctions.IsValidHandle(hRootDevice))
                        {
                            throw new DrivePackageException(DrivePackageStatus.MountDriveCouldNotOpen, new Exception("driver missing"));
                        }
                        WindowsFunctions.NtClose(hRootDevice);
                    }
                    
                    // Make dos link.
                    if (!WindowsFunctions.DefineDosDevice(0x00000001, mountPoint.Substring(0, 2), objectFileName))
                    {
                        throw Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
                    }
                    // Records that the link now exists, so the catch block knows it has to remove
                    // it.
                    linkDefined = true;

                    //open the virtual device
                    device = WindowsFunctions.CreateFile(DM2deviceName, (NativeFileAccess.Read | NativeFileAccess.Write), NativeFileShareMode.FILE_SHARE_READ,
                                                         IntPtr.Zero, NativeCreateFileDisposition.OpenExisting, NativeCreateFileFlagsAndAttributes.NoBuffering,
                                                         IntPtr.Zero);

                    // Opened with read and write access because the driver's control codes request
                    // write access.
                    if (!WindowsFunctions.IsValidHandle(device)) 
                    {
                        throw new DrivePackageException(DrivePackageStatus.MountDriveCouldNotOpen, Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error()));
                    }

                    //now open the file in the virtual device
                    NativeOpenFileInformation openFileInformation = new NativeOpenFileInformation(filename);
                    // The unmanaged copy is freed in the finally block on both the success and the
                    // failure path.
                    pOpenFileInformation = StructCustomMarshaler<NativeOpenFileInformation>.FromManagedObject(openFileInformation);

                    uint bytesReturned = 0;
                    if(!WindowsFunctions.DeviceIoControl(device, NativeWindowsIoControlsCode.CTL_CODE((NativeFileDevice)FILE_DEVICE_FILE_DISK, IOCTL_FILE_DISK_OPEN_FILE_CMD, NativeFileAccess.ReadAttributes | NativeFileAccess.Write, NativeMethod.BUFFERED),
                                     pOpenFileInformation,
                                     (uint) Marshal.SizeOf(typeof (NativeOpenFileInformation)),
                                     IntPtr.Zero, 0, ref bytesReturned, IntPtr.Zero))
                    {
                        throw new DrivePackageException(DrivePackageStatus.MountFileCouldNotOpen, Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error()));
                    }

                    //ask explorer to reload all drive letters
                    WindowsFunctions.SHChangeNotify(NativeSHChangeNotifyEventIds.SHCNE_DRIVEADD, NativeSHChangeNotifyFlags.SHCNF_PATH, mountPoint, IntPtr.Zero);
                }
                finally
                {
                    if (pOpenFileInformation != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(pOpenFileInformation);
                        pOpenFileInformation = IntPtr.Zero;
                    }
                    // Closes the device handle whether the mount succeeded or not; the driver
                    // keeps the file open. A failed CloseHandle throws, and that exception goes
                    // through the catch block below.
                    if (WindowsFunctions.IsValidHandle(device))
                    {
                        if (WindowsFunctions.CloseHandle(device))
                        {
                            device = IntPtr.Zero;
                        }
                        else
                        {
                            Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // remove the Dos link, if this mount defined it.
                if(linkDefined && !WindowsFunctions.DefineDosDevice(0x00000002, mountPoint.Substring(0, 2), IntPtr.Zero))
                {
                    Exception drivePackageException = Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
                    if (drivePackageException != null)
                    {
                        e = new Exception(drivePackageException.Message, e);
                    }
                }
                
                // ask explorer to reload to remove the drive letter
                WindowsFunctions.SHChangeNotify(NativeSHChangeNotifyEventIds.SHCNE_DRIVEREMOVED, NativeSHChangeNotifyFlags.SHCNF_PATH, mountPoint, IntPtr.Zero);

                // Marks the instance as disposed so that Dispose does not try to unmount a drive
                // that never finished mounting.
                _disposed = true;
                throw e;
            }

            return mountPoint;
        }

        /// <summary>
        /// Removes the connection to the file (performs an file dismount).
        /// </summary>
        private void UnMount()
        {
            IntPtr device = IntPtr.Zero;
            // mountPoint is like "B:\". Its first two characters, "B:", name the link that is
            // removed at the end.
            string mountPoint = _mountPoint;

            string DM2deviceName = @"\\.\" + (_mountPoint[0] + ":"); // setup device namespace

            try
            {
                //open handle to virtual device
                device = WindowsFunctions.CreateFile(DM2deviceName, (NativeFileAccess.Read | NativeFileAccess.Write), NativeFileShareMode.FILE_SHARE_READ,
                                                     IntPtr.Zero, NativeCreateFileDisposition.OpenExisting, NativeCreateFileFlagsAndAttributes.NoBuffering,
                                                     IntPtr.Zero);

                if (!WindowsFunctions.IsValidHandle(device))
                {
                    throw new DrivePackageException(DrivePackageStatus.UnMountError, Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error()));
                }
                uint pulDummy = 0x00000000;

                //Lock
                const uint FSCTL_LOCK_VOLUME = 0x00090018;
                // Locking fails while other handles to the volume are open. In that case the
                // unmount stops with UnMountError before the driver closes the file.
                if(!WindowsFunctions.DeviceIoControl(device, FSCTL_LOCK_VOLUME, IntPtr.Zero, 0, IntPtr.Zero, 0, ref pulDummy, IntPtr.Zero))
                {
                    throw new DrivePackageException(DrivePackageStatus.UnMountError, Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error()));
                }

                //unmount the device
                if(!WindowsFunctions.DeviceIoControl(device, NativeWindowsIoControlsCode.CTL_CODE((NativeFileDevice)FILE_DEVICE_FILE_DISK, IOCTL_FILE_DISK_CLOSE_FILE_CMD, NativeFileAccess.ReadAttributes | NativeFileAccess.Write, NativeMethod.BUFFERED),
                                 IntPtr.Zero, 0,
                                 IntPtr.Zero, 0, ref pulDummy, IntPtr.Zero))
                {
                    throw new DrivePackageException(DrivePackageStatus.UnMountError, Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error()));
                }

                //Dismount
                const uint FSCTL_DISMOUNT_VOLUME = 0x00090020;
                // The order is lock, close the file in the driver, dismount, then unlock. Any step
                // that fails throws UnMountError and skips the rest, including the link removal
                // below.
                if(!WindowsFunctions.DeviceIoControl(device, FSCTL_DISMOUNT_VOLUME, IntPtr.Zero, 0, IntPtr.Zero, 0, ref pulDummy, IntPtr.Zero))
                {
                    throw new DrivePackageException(DrivePackageStatus.UnMountError, Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error()));
                }

                //Unlock
                const uint FSCTL_UNLOCK_VOLUME = 0x0009001C;
                if(!WindowsFunctions.DeviceIoControl(device, FSCTL_UNLOCK_VOLUME, IntPtr.Zero, 0, IntPtr.Zero, 0, ref pulDummy, IntPtr.Zero))
                {
                    throw new DrivePackageException(DrivePackageStatus.UnMountError, Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error()));
                }
            }
            finally
            {
                // Runs on success and on failure, before the link is removed.
                if (WindowsFunctions.IsValidHandle(device))
                {
                    if (WindowsFunctions.CloseHandle(device))
                    {
                        device = IntPtr.Zero;
                    }
                    else
                    {
                        Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                    }
                }
            }

            //remove dos link
            if(!WindowsFunctions.DefineDosDevice(0x00000002, mountPoint.Substring(0, 2), IntPtr.Zero))
            {
                throw Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
            }

            //ask explorer to reload to remove the drive letter
            WindowsFunctions.SHChangeNotify(NativeSHChangeNotifyEventIds.SHCNE_DRIVEREMOVED, NativeSHChangeNotifyFlags.SHCNF_PATH, mountPoint, IntPtr.Zero);
        }
        #endregion

        /// <summary>
        /// The root path given by Mount, for example "B:\". It stays the same for the life of the
        /// instance.
        /// </summary>
        public string MountPoint
        {
            get
            {
                return _mountPoint;
            }
        }

        private bool IsUnix
        {
            get { return Environment.OSVersion.Platform == PlatformID.Unix; }
        }
    }
}
