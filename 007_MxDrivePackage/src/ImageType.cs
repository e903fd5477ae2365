namespace MxDrivePackage
{
    /// <summary>
    /// Enumeration describing the type of the volume or disk to be backup'ed.
    /// </summary>
    public enum ImageType
    {
        /// <summary>
        /// Image type is determined.
        /// </summary>
        Unspecified,
        /// <summary>
        /// volume image type.
        /// </summary>
        Disk,
        /// <summary>
        /// An entire disk will be backup'ed.
        /// </summary>
        Drive,
        /// <summary>
        /// An entire volume will be backup'ed/restored.
        /// </summary>
        Partition,
    }
}
