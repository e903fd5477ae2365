namespace MxDefragModule.Tests
{
    using System;
    using System.IO;
    using MxDrivePackage.Tests;

    /// <summary>
    /// A drive of the tests' own: a loop disk (image file in a temporary folder) with one MBR
    /// partition holding ext4, mounted in that folder. The drive list (MXDRIVEPACKAGE_DEVICES) and
    /// the engine stand-in (MYDEFRAG_VALUES, MYDEFRAG_LOG) are pointed at it; Dispose undoes all of it.
    /// </summary>
    public sealed class LoopDrive : IDisposable
    {
        readonly LoopDisk _disk = new LoopDisk(64L << 20, new uint[] { 0x83, 2048, 64 * 2048 - 2048 });

        public LoopDrive()
        {
            try
            {
                Directory.CreateDirectory(MountPoint);
                LoopDisk.Run("mkfs.ext4", "-q " + _disk.Node(1));
                LoopDisk.Run("mount", _disk.Node(1) + " " + MountPoint);
                Environment.SetEnvironmentVariable("MXDRIVEPACKAGE_DEVICES", _disk.Device);
                Environment.SetEnvironmentVariable("MYDEFRAG_VALUES", Path.Combine(_disk.Folder, "values.txt"));
                Environment.SetEnvironmentVariable("MYDEFRAG_LOG", Log);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public string MountPoint { get { return Path.Combine(_disk.Folder, "mnt"); } }

        /// <summary>The command lines the engine stand-in was given.</summary>
        public string Log { get { return Path.Combine(_disk.Folder, "engine.log"); } }

        /// <summary>The values the engine stand-in answers, as NAME=value lines.</summary>
        public void Values(params string[] lines)
        {
            File.WriteAllLines(Path.Combine(_disk.Folder, "values.txt"), lines);
        }

        public void Dispose()
        {
            _disk.Dispose();
        }
    }
}
