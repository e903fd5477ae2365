namespace MxDefragModule.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;

    /// <summary>
    /// A drive of the tests' own: an image file in a temporary folder with one MBR partition
    /// holding ext4, attached to a free loop device and mounted in that folder. The drive list
    /// (MXDRIVEPACKAGE_DEVICES) and the engine stand-in (MYDEFRAG_VALUES, MYDEFRAG_LOG) are pointed
    /// at it; Dispose undoes all of it.
    /// </summary>
    public sealed class LoopDrive : IDisposable
    {
        readonly string _folder = Path.Combine(Path.GetTempPath(), "mxdefrag-" + Guid.NewGuid().ToString("N"));
        string _device;
        bool _mounted;

        public LoopDrive()
        {
            try
            {
                Directory.CreateDirectory(MountPoint);
                var image = Path.Combine(_folder, "disk.img");
                using (var file = new FileStream(image, FileMode.CreateNew))
                {
                    // One Linux partition (type 0x83) from sector 2048 to the end of 64 MiB.
                    var table = new byte[512];
                    table[446 + 4] = 0x83;
                    BitConverter.GetBytes(2048u).CopyTo(table, 446 + 8);
                    BitConverter.GetBytes(64u * 2048 - 2048).CopyTo(table, 446 + 12);
                    table[510] = 0x55;
                    table[511] = 0xAA;
                    file.Write(table, 0, table.Length);
                    file.SetLength(64L << 20);
                }
                _device = Run("losetup", "-f --show -P " + image).Trim();
                Run("partx", "-u " + _device);
                for (var i = 0; i < 50 && !File.Exists(_device + "p1"); i++)
                    Thread.Sleep(100);
                Run("mkfs.ext4", "-q " + _device + "p1");
                Run("mount", _device + "p1 " + MountPoint);
                _mounted = true;
                Environment.SetEnvironmentVariable("MXDRIVEPACKAGE_DEVICES", _device);
                Environment.SetEnvironmentVariable("MYDEFRAG_VALUES", Path.Combine(_folder, "values.txt"));
                Environment.SetEnvironmentVariable("MYDEFRAG_LOG", Log);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public string MountPoint { get { return Path.Combine(_folder, "mnt"); } }

        /// <summary>The command lines the engine stand-in was given.</summary>
        public string Log { get { return Path.Combine(_folder, "engine.log"); } }

        /// <summary>The values the engine stand-in answers, as NAME=value lines.</summary>
        public void Values(params string[] lines)
        {
            File.WriteAllLines(Path.Combine(_folder, "values.txt"), lines);
        }

        public void Dispose()
        {
            try
            {
                if (_mounted)
                    Run("umount", MountPoint);
            }
            finally
            {
                try
                {
                    if (!String.IsNullOrEmpty(_device))
                        Run("losetup", "-d " + _device);
                }
                finally
                {
                    Directory.Delete(_folder, true);
                }
            }
        }

        static string Run(string command, string arguments)
        {
            var start = new ProcessStartInfo(command, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEnd();
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException(command + " " + arguments + ": " + error);
                return output;
            }
        }
    }
}
