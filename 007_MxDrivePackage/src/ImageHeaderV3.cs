using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MxDrivePackage
{
    /// <summary>
    /// Describes all Belrinor Image header's data
    /// </summary>
    /// <remarks>Header must not have any padding between variables.</remarks>
    [SerializableAttribute()]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ImageHeaderV3
    {
        /// <summary>
        /// Header's length globally in bytes
        /// </summary>
        private UInt32 ulHeaderSize;
        /// <summary>
        /// ASCII zero terminated string identifier: "# Belrinor partition image #\r\n"  -  warped in strncpy with size 64 before zero terminating (make sure zero terminated)
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
        private Byte[] ucBelrinorImageIdentifier;
        /// <summary>
        /// nonzero if volume bitmap and index table are stored separately
        /// </summary>
        private Byte Reserved0_UseForSeperateVolumeBitmapAndIndexTable;
        /// <summary>
        /// type of the image creation: full, partition or differential (zip?)
        /// </summary>
        private UInt16 itImageType;
        /// <summary>
        /// size of backed up volume bitmap in bytes
        /// </summary>
        private UInt64 ullVolumeBitmapBytes;
        /// <summary>
        /// amount of clusters in the volume bitmap
        /// </summary>
        private UInt64 ullClustersInVolumeBitmap;
        /// <summary>
        /// amount of used clusters in the partition#from volumebitmap
        /// </summary>
        private UInt64 ullUsedClustersInPartition;
        /// <summary>
        /// cluster size
        /// </summary>
        private UInt32 ulClusterSize;
        /// <summary>
        /// unused, must be filled with zeroes
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        private Byte[] Reserved1;
        /// <summary>
        /// volume size of the final drive in byte - might differ from partition size
        /// </summary>
        private UInt64 ullFinalVolumeSize;
        /// <summary>
        /// strncpy filled with zeroes, untill file system spefic header field is found
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
        private Byte[] ucFileSystemString;
        /// <summary>
        /// Must be zero
        /// </summary>
        private Byte Reserved2;
        /// <summary>
        /// Unicode 16 bit wide text - null terminated, free text
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2050)]
        private Byte[] ucComment;
        /// <summary>
        /// Unicode/Original partition label name of source partition - maybe null terminated
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 130)]
        private Byte[] ucPartitionLabel;
        /// <summary>
        /// ASCII zero terminated original partition device name on Linux like systems
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 65)]
        private Byte[] ucSourcePartitionDeviceName;
        /// <summary>
        /// ASCII zero terminated original partition UID
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 65)]
        private Byte[] ucSourcePartitionID;
        /// <summary>
        /// ASCII zero terminated original partition drive device name on Linux like systems
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 129)]
        private Byte[] ucSourceDriveDeviceID;
        /// <summary>
        /// must be zero
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        private Byte[] Reserved3;
        /// <summary>
        /// variaable store timestamp when creating mxpi
        /// </summary>
        private Timestamp tsBackupTimeStamp;
        /// <summary>
        /// must be zero
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        private Byte[] Reserved4;
        /// <summary>
        /// image heading length in sectors = (6KByte / (ClusterSize/SectorsPerCluster))
        /// </summary>
        private Int64 llImageHeadingSectors;
        /// <summary>
        /// Partition offset relative to drive start, used in RAID restore. 0 if whole device or partition with no superblock.
        /// </summary>
        private UInt64 ullInPartitionStartOffset;
        /// <summary>
        /// sectors per cluster
        /// </summary>
        private UInt32 ulSectorsPerCluster;
        /// <summary>
        /// whether the rest of the file is zip compressed or not and finished with a central directory entry at its end
        /// </summary>
        private Byte bIsZipCompressed;
        /// <summary>
        /// Three padding bytes keep ullSizeOfIndexTable at its fixed offset after the one-byte
        /// compression flag.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        private Byte[] Reserved5;
        /// <summary>
        /// size of "Index table" file in MXPI (cluster chain information stream - not MFT bitmap)
        /// </summary>
        private UInt64 ullSizeOfIndexTable;


        public Boolean SeperateIndexTableAndVolumeBitmap
        {
            // Any nonzero byte counts as true, not only 1.
            get { return Reserved0_UseForSeperateVolumeBitmapAndIndexTable != 0; }
            // Writes only 0 or 1 back into the byte that holds this flag.
            internal set { Reserved0_UseForSeperateVolumeBitmapAndIndexTable = (Byte)(value ? 1 : 0); }
        }
        /// <summary>
        /// Header's length globally in bytes
        /// </summary>
        public UInt32 HeaderSize
        {
            // Returns the stored length as read from the buffer. It is not compared with the
            // marshalled structure size here.
            get { return ulHeaderSize; }
            internal set { ulHeaderSize = value; }
        }
        /// <summary>
        /// ASCII zero terminated string identifier: "# Belrinor partition image #\r\n"  -  warped in strncpy with size 64 before zero terminating (make sure zero terminated)
        /// </summary>
        public String BelrinorImageIdentifier
        {
            // GetString decodes the whole fixed array. TrimEnd strips only trailing zeros, so
            // anything after an embedded terminator stays in the result.
            get { return System.Text.Encoding.ASCII.GetString(ucBelrinorImageIdentifier).TrimEnd(new char[] { '\0' }); }
        }
        /// <summary>
        /// type of the image creation: full, partition or differential (zip?)
        /// </summary>
        public ImageType ImageType
        {
            // The cast does not validate, so a stored value outside the defined ImageType members
            // comes through as an undefined enum value.
            get { return (ImageType)itImageType; }
        }
        /// <summary>
        /// size of backed up volume bitmap in bytes
        /// </summary>
        public UInt64 VolumeBitmapBytes
        {
            get { return ullVolumeBitmapBytes; }
        }
        /// <summary>
        /// amount of clusters in the volume bitmap
        /// </summary>
        public UInt64 ClustersInVolumeBitmap
        {
            get { return ullClustersInVolumeBitmap; }
        }
        /// <summary>
        /// amount of used clusters in the partition#from volumebitmap
        /// </summary>
        public UInt64 UsedClustersInPartition
        {
            get { return ullUsedClustersInPartition; }
        }
        /// <summary>
        /// cluster size
        /// </summary>
        public UInt32 ClusterSize
        {
            get { return ulClusterSize; }
        }
        /// <summary>
        /// volume size of the final drive in byte - might differ from partition size
        /// </summary>
        public UInt64 FinalVolumeSize
        {
            // Adds the heading length in bytes to the stored volume size. Bytes per sector is
            // ClusterSize / SectorsPerCluster, using integer division. For example, 4096 / 8 gives
            // 512, and 12 heading sectors add 6144 bytes. A SectorsPerCluster of zero throws
            // DivideByZeroException, and a negative heading count wraps when cast to UInt64.
            get { return ullFinalVolumeSize + (UInt64)ImageHeadingSectors * (this.ClusterSize / this.SectorsPerCluster); }
        }
        /// <summary>
        /// File system of the partition in the MXPI
        /// </summary>
        public FileSystemType FileSystem
        {
            get
            {
                // Trailing zeros are removed before lookup so the converter sees only the text
                // part of the 33-byte field.
                String fileSystemString = System.Text.Encoding.ASCII.GetString(ucFileSystemString).TrimEnd(new char[] { '\0' });
                // Mapping the text to a FileSystemType is left entirely to the converter.
                return FileSystemTypeConverter.Convert(fileSystemString);
            }
        }
        /// <summary>
        /// Unicode 16 bit wide text - null terminated, free text
        /// </summary>
        public String Comment
        {
            // Decoded as UTF-16 little-endian. The 2050 bytes hold 1025 characters, and only
            // trailing zero characters are removed.
            get { return System.Text.Encoding.Unicode.GetString(ucComment).TrimEnd(new char[] { '\0' }); }
        }
        /// <summary>
        /// Unicode/Original partition label name of source partition - maybe null terminated
        /// </summary>
        public String PartitionLabel
        {
            // 130 bytes decode to 65 UTF-16 characters. Only trailing zero characters are trimmed,
            // so a label that fills the field still reads correctly.
            get { return System.Text.Encoding.Unicode.GetString(ucPartitionLabel).TrimEnd(new char[] { '\0' }); }
        }
        /// <summary>
        /// ASCII zero terminated original partition device name on Linux like systems
        /// </summary>
        public String SourcePartitionDeviceName
        {
            // ASCII decoding turns bytes above 127 into '?'.
            get { return System.Text.Encoding.ASCII.GetString(ucSourcePartitionDeviceName).TrimEnd(new char[] { '\0' }); }
        }
        /// <summary>
        /// ASCII zero terminated original partition UID
        /// </summary>
        public String SourcePartitionID
        {
            // Same ASCII decoding and trailing-zero trimming as the other identifier fields.
            get { return System.Text.Encoding.ASCII.GetString(ucSourcePartitionID).TrimEnd(new char[] { '\0' }); }
        }
        /// <summary>
        /// ASCII zero terminated original partition drive device name on Linux like systems
        /// </summary>
        public String SourceDriveDeviceID
        {
            // Same handling over a 129-byte field.
            get { return System.Text.Encoding.ASCII.GetString(ucSourceDriveDeviceID).TrimEnd(new char[] { '\0' }); }
        }
        /// <summary>
        /// variaable store timestamp when creating mxpi
        /// </summary>
        public DateTime BackupTimeStamp
        {
            // The conversion runs on every read, so an invalid stored date throws each time this
            // property is accessed.
            get { return tsBackupTimeStamp.ToDateTime(); }
        }
        /// <summary>
        /// image heading length in sectors = (6KByte / (ClusterSize/SectorsPerCluster))
        /// </summary>
        public Int64 ImageHeadingSectors
        {
            // Signed on disk, and used unchecked by FinalVolumeSize.
            get { return llImageHeadingSectors; }
        }
        /// <summary>
        /// Partition offset relative to drive start, used in RAID restore. 0 if whole device or partition with no superblock.
        /// </summary>
        public UInt64 InPartitionStartOffset
        {
            get { return ullInPartitionStartOffset; }
        }
        /// <summary>
        /// sectors per cluster
        /// </summary>
        public UInt32 SectorsPerCluster
        {
            get { return ulSectorsPerCluster; }
        }
        /// <summary>
        /// whether the rest of the file is zip compressed or not and finished with a central directory entry at its end
        /// </summary>
        public Boolean IsZipCompressed
        {
            // Any nonzero byte means compressed.
            get { return bIsZipCompressed != 0; }
        }
        /// <summary>
        /// size of "Index table" file in MXPI (cluster chain information stream - not MFT bitmap)
        /// </summary>
        public UInt64 SizeOfIndexTable
        {
            get { return ullSizeOfIndexTable; }
        }

        internal static ImageHeaderV3 GetFromByteArray(Byte[] buffer)
        {
            // Null is rejected before the size check so the caller gets ArgumentNullException
            // rather than a NullReferenceException from Length.
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            // Pack = 1 means SizeOf is the packed sum of the fields in declaration order, matching
            // the on-disk byte order. The nested Timestamp carries no Pack attribute, so its own
            // size follows default alignment. Any change to field order, type or SizeConst moves
            // every later field.
            Int32 headerSize = Marshal.SizeOf(typeof(ImageHeaderV3));
            // A buffer shorter than the structure would make PtrToStructure read past the copied
            // data, so it is rejected here.
            if (buffer.Length < headerSize)
            {
                throw new ArgumentException("Buffer is too small to contain an image header.", "buffer");
            }
            // The whole buffer is copied, but PtrToStructure reads only the first headerSize
            // bytes. A longer buffer is accepted and its extra bytes are ignored.
            System.IntPtr ptr = Marshal.AllocHGlobal(buffer.Length);
            ImageHeaderV3 header;
            try
            {
                // Copies the managed bytes into unmanaged memory because PtrToStructure reads from
                // a pointer, not from an array.
                Marshal.Copy(buffer, 0, ptr, buffer.Length);
                // Fixed-size arrays are filled from the ByValArray sizes. The reserved fields are
                // read as they are and never checked for zero.
                header = (ImageHeaderV3)Marshal.PtrToStructure(ptr, typeof(ImageHeaderV3));
            }
            finally
            {
                // Runs in finally, so the unmanaged block is released even if Copy or
                // PtrToStructure throws.
                Marshal.FreeHGlobal(ptr);
            }
            //Indicate that the old version of the image header is used
            header.SeperateIndexTableAndVolumeBitmap = false;
            // The returned header always reports SeperateIndexTableAndVolumeBitmap as false,
            // whatever byte the buffer held at that position.
            return header;
        }


        /// <summary>
        /// Timestamp structure
        /// </summary>
        internal struct Timestamp
        {
            /// <summary>
            /// 16 bit day store
            /// </summary>
            private UInt16 usDay;
            /// <summary>
            /// 16 bit month store
            /// </summary>
            private UInt16 usMonth;
            /// <summary>
            /// 16 bit year store
            /// </summary>
            private UInt16 usYear;
            /// <summary>
            /// 16 bit hour store
            /// </summary>
            private UInt16 usHour;
            /// <summary>
            /// 16 bit minute store
            /// </summary>
            private UInt16 usMinute;
            /// <summary>
            /// 16 bit second store
            /// </summary>
            private UInt16 usSecond;

            /// <summary>
            /// Converts to timestamp into dot.net format
            /// </summary>
            /// <returns>DateTime presentation</returns>
            public DateTime ToDateTime()
            {
                // The DateTime constructor throws ArgumentOutOfRangeException for out-of-range
                // parts, such as a month or day of 0, or a year above 9999. The value is
                // interpreted as local time, not UTC.
                return new DateTime((Int32)usYear, (Int32)usMonth, (Int32)usDay, (Int32)usHour, (Int32)usMinute, (Int32)usSecond, 0, DateTimeKind.Local);
            }
        }

        /// <summary>
        /// PARTITION_IMAGE_INFORMATION_V3 structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct PARTITION_IMAGE_INFORMATION_V3
        {
            /// <summary>
            /// Leads the packed information block. It must stay first, and the six reserved bytes
            /// must remain, so that the header offset does not move.
            /// </summary>
            public UInt16 NumberOfFiles;
            private Byte Reserved0;
            private Byte Reserved1;
            private Byte Reserved2;
            private Byte Reserved3;
            private Byte Reserved4;
            private Byte Reserved5;
            /// <summary>
            /// NumberOfFiles (2 bytes) plus six reserved bytes place the embedded header at offset
            /// 8 of this packed structure.
            /// </summary>
            public ImageHeaderV3 ImageHeaderBuffer;
        }
    }
}
