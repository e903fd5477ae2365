/*
 * Maps a file system name to FileSystemType by case-insensitive substring match, giving RAW when
 * nothing matches.
 */
using System;
using System.Linq;

namespace MxDrivePackage
{
    internal static class FileSystemTypeConverter
    {
        public static FileSystemType Convert(string filesystem)
        {
            string filesystemUpper = (filesystem == null) ? string.Empty : filesystem.ToUpper();

            // FAT32 is tested before FAT because FAT32 contains FAT. For example, vfat gives FAT
            // and null gives RAW.
            if (filesystemUpper.Contains(FileSystemType.NTFS.ToString())) return FileSystemType.NTFS;
            if (filesystemUpper.Contains(FileSystemType.FAT32.ToString())) return FileSystemType.FAT32;
            if (filesystemUpper.Contains(FileSystemType.FAT.ToString())) return FileSystemType.FAT;

            return FileSystemType.RAW;
        }

    }

}
