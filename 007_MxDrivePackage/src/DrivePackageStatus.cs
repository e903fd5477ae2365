namespace MxDrivePackage
{
    /// <summary>
    /// Codes for different drive package results.
    /// </summary>
    public enum DrivePackageStatus
    {
        /// <summary>
        /// Success, no error.
        /// </summary>
        Success,
        /// <summary>
        /// Volume backup done.
        /// </summary>
        VolumeBackupDone,
        /// <summary>
        /// Volume restore done.
        /// </summary>
        VolumeRestoreDone,
        /// <summary>
        /// Error while reading the image's file header.
        /// </summary>
        ReadImageHeaderError,
        /// <summary>
        /// Error while reading from a file.
        /// </summary>
        FileReadError,
        /// <summary>
        /// Error while writing to a file.
        /// </summary>
        FileWriteError,
        /// <summary>
        /// Error while accessing a file.
        /// </summary>
        FileAccessError,
        /// <summary>
        /// Error while seeking on a volume.
        /// </summary>
        VolumeSeekError,
        /// <summary>
        /// Error while reading from a volume.
        /// </summary>
        VolumeReadError,
        /// <summary>
        /// Error while writing to a volume.
        /// </summary>
        VolumeWriteError,
        /// <summary>
        /// Error while accessing a volume.
        /// </summary>
        VolumeAccessError,
        /// <summary>
        /// Volume is too small.
        /// </summary>
        VolumeTooSmallError,
        /// <summary>
        /// Restore is not supported on given image.
        /// </summary>
        WrongVolumeImageError,
        /// <summary>
        /// Image error or corruption.
        /// </summary>
        ImageDataError,
        /// <summary>
        /// Out of memory.
        /// </summary>
        NotEnoughMemoryError,
        /// <summary>
        /// Given drive letter for mounting a virtual drive already in use.
        /// </summary>
        MountDriveAlreadyExists,
        /// <summary>
        /// Virtual drive could not be mounted.
        /// </summary>
        MountDriveCouldNotOpen,
        /// <summary>
        /// Error mounting a file.
        /// </summary>
        MountFileCouldNotOpen,
        /// <summary>
        /// Error while dismounting the virtual drive.
        /// </summary>
        UnMountError,
        /// <summary>
        /// Error formatting a volume.
        /// </summary>
        FormatError,
        /// <summary>
        /// The file system of a source (drive) is inconsistent, so restore is not possible.
        /// </summary>
        SourceFileSystemInconsistent,
        /// <summary>
        /// The partition handles needs to be refreshed.
        /// Occurs when you are about to restore a volume dump onto a partition and the file system of the partition doesn't corresponds to the file system of the dumped partition.
        /// </summary>
        RefreshPartitionTable,
    }
}
