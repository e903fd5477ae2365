/*
 * Binds the Linux native calls the package uses: libparted to find block devices and read or
 * rewrite their partition tables, and libc to open, seek, read and write device nodes directly.
 * libparted objects come back as IntPtr and are read through the structs in LinuxStructs, while
 * the libc wrappers carry descriptors as IntPtr and counts as int. Discovery runs through
 * ped_device_probe_all, which adds devices named in an environment variable to libparted's list;
 * ped_device_get_next then walks that list.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SystemApiWrapper
{
    /// <summary>
    /// Linux system calls: libparted (Debian's libparted.so.2, package libparted2) for the disks and
    /// their partition tables, libc for raw reading and writing of the device nodes.
    /// </summary>
    internal static class LinuxFunctions
    {
        /// <summary>
        /// The versioned soname is handed to the dynamic loader as is, so only a library with this
        /// exact soname satisfies the libparted imports.
        /// </summary>
        private const string LibParted = "libparted.so.2";
        private const string LibC = "libc";

        /// <summary>
        /// Environment variable with further device paths, separated by ':', that the probe takes
        /// in as well. libparted's own probe skips loop devices.
        /// </summary>
        internal const string DevicesVariable = "MXDRIVEPACKAGE_DEVICES";

        #region libparted: exceptions
        /// <summary>
        /// While fetch_all is on, libparted stores an error instead of calling its handler;
        /// ped_exception_catch clears the stored one after a failing call, and leave_all ends the
        /// mode.
        /// </summary>
        [DllImport(LibParted)]
        public static extern void ped_exception_fetch_all();
        [DllImport(LibParted)]
        public static extern void ped_exception_catch();
        [DllImport(LibParted)]
        public static extern void ped_exception_leave_all();
        #endregion

        #region libparted: devices
        [DllImport(LibParted, EntryPoint = "ped_device_probe_all")]
        private static extern void native_ped_device_probe_all();
        /// <summary>
        /// Registers the path in the same device list the probe fills, so ped_device_get_next later
        /// returns it; a path that cannot be used gives a zero pointer, which is dropped.
        /// </summary>
        [DllImport(LibParted)]
        private static extern IntPtr ped_device_get(string path);

        /// <summary>
        /// Probes the block devices, then adds the devices listed in MXDRIVEPACKAGE_DEVICES.
        /// </summary>
        public static void ped_device_probe_all()
        {
            native_ped_device_probe_all();
            var devices = Environment.GetEnvironmentVariable(DevicesVariable);
            if (String.IsNullOrEmpty(devices))
                return;
            // Empty entries are dropped, so "/dev/loop0::/dev/loop1:" adds two devices; a path
            // already listed is returned without a second entry.
            foreach (var path in devices.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries))
                ped_device_get(path);
        }

        /// <summary>
        /// Frees every device in the list, so device pointers obtained earlier are dangling
        /// afterwards.
        /// </summary>
        [DllImport(LibParted)]
        public static extern void ped_device_free_all();
        /// <summary>
        /// IntPtr.Zero yields the first device, and zero marks the end.
        /// </summary>
        [DllImport(LibParted)]
        public static extern IntPtr ped_device_get_next(IntPtr device);
        #endregion

        #region libparted: disks and partitions
        /// <summary>
        /// Reads the existing table and returns zero if none is recognized; ped_disk_new_fresh
        /// builds an empty table in memory instead. Nothing reaches the device before
        /// ped_disk_commit_to_dev, and ped_disk_commit_to_os then tells the kernel.
        /// </summary>
        [DllImport(LibParted)]
        public static extern IntPtr ped_disk_new(IntPtr device);
        [DllImport(LibParted)]
        public static extern IntPtr ped_disk_new_fresh(IntPtr device, IntPtr diskType);
        [DllImport(LibParted)]
        public static extern IntPtr ped_disk_type_get(string name);
        [DllImport(LibParted)]
        public static extern void ped_disk_destroy(IntPtr disk);
        [DllImport(LibParted)]
        public static extern int ped_disk_commit_to_dev(IntPtr disk);
        [DllImport(LibParted)]
        public static extern int ped_disk_commit_to_os(IntPtr disk);
        [DllImport(LibParted)]
        public static extern int ped_disk_get_primary_partition_count(IntPtr disk);
        [DllImport(LibParted)]
        public static extern int ped_disk_get_max_primary_partition_count(IntPtr disk);
        /// <summary>
        /// IntPtr.Zero yields the first entry; free-space and metadata entries, numbered -1, are
        /// returned too.
        /// </summary>
        [DllImport(LibParted)]
        public static extern IntPtr ped_disk_next_partition(IntPtr disk, IntPtr partition);
        [DllImport(LibParted)]
        public static extern IntPtr ped_disk_get_partition(IntPtr disk, int number);
        [DllImport(LibParted)]
        public static extern int ped_disk_delete_all(IntPtr disk);
        [DllImport(LibParted)]
        public static extern int ped_disk_delete_partition(IntPtr disk, IntPtr partition);
        [DllImport(LibParted)]
        public static extern int ped_disk_add_partition(IntPtr disk, IntPtr partition, IntPtr constraint);
        /// <summary>
        /// start and end are sectors and end is inclusive, so 2048 to 4095 spans 2048 sectors.
        /// </summary>
        [DllImport(LibParted)]
        public static extern int ped_disk_set_partition_geom(IntPtr disk, IntPtr partition, IntPtr constraint, long start, long end);
        [DllImport(LibParted)]
        public static extern int ped_disk_is_flag_available(IntPtr disk, NativeLinuxPedDisk.PedDiskFlag flag);
        [DllImport(LibParted)]
        public static extern int ped_disk_set_flag(IntPtr disk, NativeLinuxPedDisk.PedDiskFlag flag, int state);
        [DllImport(LibParted)]
        public static extern IntPtr ped_partition_new(IntPtr disk, PedPartitionType type, IntPtr fileSystemType, long start, long end);
        [DllImport(LibParted)]
        public static extern int ped_partition_is_flag_available(IntPtr partition, PedPartitionFlag flag);
        [DllImport(LibParted)]
        public static extern int ped_partition_set_flag(IntPtr partition, PedPartitionFlag flag, int state);
        /// <summary>
        /// The constraint is allocated by libparted and is freed with ped_constraint_destroy after
        /// the call that uses it.
        /// </summary>
        [DllImport(LibParted)]
        public static extern IntPtr ped_constraint_exact(IntPtr geometry);
        [DllImport(LibParted)]
        public static extern void ped_constraint_destroy(IntPtr constraint);
        [DllImport(LibParted)]
        public static extern IntPtr ped_file_system_type_get(string name);
        /// <summary>
        /// Lives in libparted-fs-resize.so.0.
        /// </summary>
        [DllImport("libparted-fs-resize.so.0")]
        public static extern int ped_file_system_close(IntPtr fileSystem);
        #endregion

        #region libc
        /// <summary>
        /// SetLastError keeps errno readable through Marshal.GetLastWin32Error after a failed libc
        /// call.
        /// </summary>
        [DllImport(LibC, EntryPoint = "open64", SetLastError = true)]
        private static extern int native_open64(string path, int flags, int mode);
        [DllImport(LibC, EntryPoint = "close", SetLastError = true)]
        private static extern int native_close(int fd);
        [DllImport(LibC, EntryPoint = "lseek64", SetLastError = true)]
        private static extern long native_lseek64(int fd, long offset, int whence);
        /// <summary>
        /// size_t and ssize_t are pointer-sized, hence UIntPtr counts and IntPtr results.
        /// </summary>
        [DllImport(LibC, EntryPoint = "read", SetLastError = true)]
        private static extern IntPtr native_read(int fd, IntPtr buffer, UIntPtr count);
        [DllImport(LibC, EntryPoint = "write", SetLastError = true)]
        private static extern IntPtr native_write(int fd, IntPtr buffer, UIntPtr count);

        /// <summary>
        /// Returns the file descriptor, or -1 (errno in Marshal.GetLastWin32Error).
        /// </summary>
        public static IntPtr open64(string path, int flags, int mode)
        {
            return new IntPtr(native_open64(path, flags, mode));
        }

        public static int close(IntPtr fd)
        {
            return native_close(fd.ToInt32());
        }

        /// <summary>
        /// SeekOrigin's values are SEEK_SET, SEEK_CUR and SEEK_END.
        /// </summary>
        public static long lseek64(IntPtr fd, long offset, SeekOrigin origin)
        {
            // lseek64(fd, 0, SeekOrigin.End) returns the end offset, the device size in bytes; -1
            // means failure.
            return native_lseek64(fd.ToInt32(), offset, (int)origin);
        }

        public static int read(IntPtr fd, IntPtr buffer, int count)
        {
            // The ssize_t result is narrowed to int: bytes read, 0 at the end, or -1 on error; 300
            // of 512 requested bytes is possible.
            return (int)native_read(fd.ToInt32(), buffer, new UIntPtr((uint)count)).ToInt64();
        }

        public static int write(IntPtr fd, IntPtr buffer, int count)
        {
            // A result below count means only part of the buffer was written; -1 means failure.
            return (int)native_write(fd.ToInt32(), buffer, new UIntPtr((uint)count)).ToInt64();
        }
        #endregion
    }
}
