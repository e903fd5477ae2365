/*
 * Native layout for one image file, packed to single bytes with Unicode strings: its size, its
 * native path, and a fixed 40000-byte area holding a marshaled partition image record built from
 * the file's image header. All fields are private and only the constructor sets them.
 */
using System;
using System.Runtime.InteropServices;

namespace MxDrivePackage.Systeminternal
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal struct NativeOpenFileInformation
    {
        private Int64 FileSize;
        [MarshalAs(UnmanagedType.I1)]
        private bool ReadOnly;
        private byte Reserved0;
        private UInt16 FileNameLength;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        private String FileName;
        private UInt16 ActualImage;
        private byte Reserved1;
        private byte Reserved2;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40000)]
        private byte[] StructureContainer;

        public NativeOpenFileInformation(String filename)
            : this()
        {
            // Paths starting with a double backslash get the UNC prefix in place of the first
            // backslash. Every other path gets only the plain native-namespace prefix.
            if (filename.StartsWith(@"\\"))
            {
                // For example, \\host\share\img becomes \??\UNC\host\share\img, and C:\img becomes
                // \??\C:\img.
                this.FileName = @"\??\UNC" + filename.Substring(1);
            }
            else
            {
                this.FileName = @"\??\" + filename;
            }

            // The length is in characters, not bytes; the marshaled field holds at most 260
            // characters.
            this.FileNameLength = (UInt16)this.FileName.Length;

            var driveBackup = new MxDriveBackup();
            var headerV3 = new ImageHeaderV3();
            byte[] footerMarkerBuffer = null;
            // The header is read from the path as given, not from the prefixed native path;
            // FileSize then takes the header's final volume size.
            driveBackup.ReadImageHeader(filename, out headerV3, out footerMarkerBuffer, false);

            var blockInformation = new ImageHeaderV3.PARTITION_IMAGE_INFORMATION_V3();
            blockInformation.NumberOfFiles = 1;
            blockInformation.ImageHeaderBuffer = headerV3;
            FileSize = (long)headerV3.FinalVolumeSize;

            var marshalHandler = SystemApiWrapper.StructCustomMarshaler<ImageHeaderV3.PARTITION_IMAGE_INFORMATION_V3>.FromManagedObject(blockInformation);
            // Always null at this point, because this() leaves every field at its default.
            if (StructureContainer == null)
                StructureContainer = new byte[40000];
            // Only the record's own size is copied into the container, and the rest stays zero.
            // The temporary unmanaged copy is freed right after.
            Marshal.Copy(marshalHandler, StructureContainer, 0, Marshal.SizeOf(typeof(ImageHeaderV3.PARTITION_IMAGE_INFORMATION_V3)));
            Marshal.FreeHGlobal(marshalHandler);
        }
    }
}
