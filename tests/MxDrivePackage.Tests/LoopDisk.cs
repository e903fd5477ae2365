namespace MxDrivePackage.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// A loop device over an image file that the test makes in its own temporary folder, with an
    /// MBR partition table of the given entries; detached and deleted on Dispose.
    /// </summary>
    internal sealed class LoopDisk : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "mxdp-" + Guid.NewGuid().ToString("N"));
        public readonly string Device;
        public readonly string Image;

        /// <param name="partitions">per entry: type, first sector, sectors</param>
        public LoopDisk(long size, params uint[][] partitions)
        {
            Directory.CreateDirectory(Folder);
            var image = Image = Path.Combine(Folder, "disk.img");
            var mbr = new byte[512];
            for (int i = 0; i < partitions.Length; i++)
            {
                mbr[446 + 16 * i + 4] = (byte)partitions[i][0];
                BitConverter.GetBytes(partitions[i][1]).CopyTo(mbr, 446 + 16 * i + 8);
                BitConverter.GetBytes(partitions[i][2]).CopyTo(mbr, 446 + 16 * i + 12);
            }
            mbr[510] = 0x55;
            mbr[511] = 0xAA;
            using (var file = File.Create(image))
            {
                file.SetLength(size);
                file.Write(mbr, 0, mbr.Length);
            }
            try
            {
                Device = Run("losetup", "-f --show -P " + image).Trim();
                // A kernel without MSDOS partition support leaves the partition nodes to partx
                // (elsewhere partx finds them there already and fails: ignored).
                Run("partx", "-a " + Device, false);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public string Node(int number)
        {
            return Device + "p" + number;
        }

        /// <summary>Reads the image file's bytes (what the device wrote through to it).</summary>
        public byte[] Read(long offset, int count)
        {
            var bytes = new byte[count];
            using (var file = File.OpenRead(Image))
            {
                file.Position = offset;
                file.Read(bytes, 0, count);
            }
            return bytes;
        }

        /// <summary>The folders where the device's partitions are mounted now.</summary>
        public string[] MountPoints()
        {
            return File.ReadAllLines("/proc/mounts").Select(l => l.Split(' ')).Where(f => f[0] == Device || f[0].StartsWith(Device + "p")).Select(f => f[1]).ToArray();
        }

        public void Dispose()
        {
            if (Device != null && Device.StartsWith("/dev/loop"))
            {
                // unmounts what the test or the code mounted, and the code's /mnt/loopNpM folders
                foreach (var mountPoint in MountPoints())
                    Run("umount", mountPoint, false);
                foreach (var folder in Directory.Exists("/mnt") ? Directory.GetDirectories("/mnt", Path.GetFileName(Device) + "*") : new string[0])
                    if (folder == "/mnt/" + Path.GetFileName(Device) || folder.StartsWith("/mnt/" + Path.GetFileName(Device) + "p"))
                        Directory.Delete(folder);
                Run("losetup", "-d " + Device, false);
            }
            Directory.Delete(Folder, true);
        }

        public static string Run(string program, string arguments, bool check = true)
        {
            var info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (check && process.ExitCode != 0)
                    throw new InvalidOperationException(program + " " + arguments + ": " + error.Result);
                return output;
            }
        }
    }
}
