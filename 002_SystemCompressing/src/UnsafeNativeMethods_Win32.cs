namespace System.Compressing
{
	using System;
	using System.Text;
	using System.Runtime.InteropServices;
	using System.Compressing;
	using System.Compressing.ZLib;

	/// <summary>
	/// the p/Invoke class for Native methods for win32
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.CLSCompliant(false)] 
	internal static class UnsafeNativeMethods_Win32
	{
		private const string ZIPARCHIVE_DLL = "ZipArchive_32.dll";

		#region Native Zip Archive
		/// <summary>
		/// initialize the class
		/// </summary>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "CreateZipArchiveClass")]
		internal static extern IntPtr CreateZipArchiveClass();

		/// <summary>
		/// call the deconstructor of the class
		/// </summary>
		/// <param name="nativeObject">the IntPtr of the class to be disposed </param>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "DisposeZipArchiveClass")]
		internal static extern void DisposeZipArchiveClass(IntPtr nativeObject);

		#region Open/Close archive
		/// <summary>
		/// open an archive 
		/// </summary>
		/// <param name="nativeObject">the IntPtr of the class</param>
		/// <param name="pathName">the path name of the archive</param>
		/// <param name="iMode">the open mode of the archive</param>
		/// <param name="uVolumeSize">the segmentation volume size</param>
		/// <param name="callback">the segmentation callback function pointer</param>
		/// <param name="exception">the string contains a message describing the cause of the exception</param>
		/// <returns>true if succeed, false otherwise</returns>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "Open")]
		internal static extern bool Open(IntPtr nativeObject, [MarshalAs(UnmanagedType.LPWStr)] string pathName, [MarshalAs(UnmanagedType.I4)] OpenMode iMode, ulong uVolumeSize, 
			[MarshalAs(UnmanagedType.FunctionPtr)]NativeSplitCallback callback, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder exception);

		/// <summary>
		/// close the archive 
		/// </summary>
		/// <param name="nativeObject">the IntPtr of the class</param>
		/// <param name="iAfterException">one flag indicates whether to close the archive after exception </param>
		/// <param name="bUpdateTimeStamp">one flag indicates whether to update the timestamp of zip archive </param>
		/// <param name="exception">the string contains a message describing the cause of the exception</param>
		/// <returns>the time stamp when close under Unix, or the result of the close function of stream</returns>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "Close")]
		internal static extern IntPtr Close(IntPtr nativeObject, [MarshalAs(UnmanagedType.I4)] CloseAfterException iAfterException, 
			bool bUpdateTimeStamp, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder exception);
		#endregion

		#region File management within the archive
		/// <summary>
		/// get the number of files in the archive
		/// </summary>
		/// <param name="nativeObject">the IntPtr of the class</param>
		/// <param name="bOnlyFiles">whether to return only the number of files or number of files plus number of folders</param>
		/// <param name="exception">the string contains a message describing the cause of the exception</param>
		/// <returns>the number of files in the archive</returns>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "GetCount")]
		internal static extern ulong GetCount(IntPtr nativeObject, 
			bool bOnlyFiles, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder exception);

		/// <summary>
		/// Usage function, test the index-th file
		/// </summary>
		/// <param name="nativeObject">the IntPtr of the class</param>
		/// <param name="uIndex">the index of file</param>
		/// <param name="uBufSize">the buffer size for uncompress</param>
		/// <param name="exception">the string contains a message describing the cause of the exception</param>
		/// <returns>0 if successed, -1 otherwise</returns>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "TestFile")]
		internal static extern int TestFile(IntPtr nativeObject, ulong uIndex, 
			uint uBufSize, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder exception);

		/// <summary>
		/// Find one file and file index by the specified conditions
		/// </summary>
		/// <param name="nativeObject">the IntPtr of the class</param>
		/// <param name="fileName">the file name to find, for now the implementation does not support to find by pattern, you must supply the full file name include the full path</param>
		/// <param name="filefindCaseSensitivity">do case sensitive searching of file or not</param>
		/// <param name="bFileNameOnly">whether to search only using the file name or full file path</param>
		/// <param name="exception">the string contains a message describing the cause of the exception</param>
		/// <returns>the file index searched if succeed, 0xFFFFFFFF otherwise</returns>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "FindFile")]
		internal static extern ulong FindFile(IntPtr nativeObject, [MarshalAs(UnmanagedType.LPWStr)] string fileName, [MarshalAs(UnmanagedType.I4)] FileFindCaseSensitivity filefindCaseSensitivity, bool bFileNameOnly,
			[MarshalAs(UnmanagedType.LPWStr)] StringBuilder exception);

		/// <summary>
		/// get the file info for further use
		/// </summary>
		/// <param name="nativeObject">the IntPtr of the class</param>
		/// <param name="uIndex">the file index</param>
		/// <param name="exception">the string contains a message describing the cause of the exception</param>
		/// <returns>the pointer to header if successed, IntPtr.Zero otherwise</returns>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "GetFileInfo")]
		internal static extern IntPtr GetFileInfo(IntPtr nativeObject, ulong uIndex, 
			[MarshalAs(UnmanagedType.LPWStr)] StringBuilder exception);

		#endregion

		#region File operations
		/// <summary>
		/// Extracts a file from the archive, and stores it in specified path
		/// </summary>
		/// <param name="nativeObject">the IntPtr of the class</param>
		/// <param name="uIndex">the file index to extract</param>
		/// <param name="lpszPath">target path</param>
		/// <param name="bFullPath">whether use the full path of archived file to store the extracted file in new place</param>
		/// <param name="lpszNewName">the new name for the file when test</param>
		/// <param name="nBufSize">the buffer size to uncompress</param>
		/// <param name="exception">the string contains a message describing the cause of the exception</param>
		/// <returns>0 if successed, -1 otherwise</returns>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "ExtractFile")]
		internal static extern int ExtractFile(IntPtr nativeObject, ulong uIndex, [MarshalAs(UnmanagedType.LPWStr)] string lpszPath, 
			bool bFullPath, [MarshalAs(UnmanagedType.LPWStr)] string lpszNewName, uint nBufSize, 
			[MarshalAs(UnmanagedType.LPWStr)] StringBuilder exception);

		/// <summary>
		/// Adds a new file to the zip from an existing file on disk
		/// </summary>
		/// <param name="nativeObject">the IntPtr of the class</param>
		/// <param name="lpszFilePath">the existing file to add</param>
		/// <param name="lpszFileNameInZip">the file name in zip archive, which can differ from the actual exist file name</param>
		/// <param name="iComprLevel">the compression level to compress the file</param>
		/// <param name="iSmartLevel">the smart level for compressing file</param>
		/// <param name="nBufSize">the buffer size to compress</param>
		/// <param name="exception">the string contains a message describing the cause of the exception</param>
		/// <returns>true if succeed, false otherwise</returns>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "AddNewFile")]
		internal static extern bool AddNewFile(IntPtr nativeObject, [MarshalAs(UnmanagedType.LPWStr)] string lpszFilePath, 
			[MarshalAs(UnmanagedType.LPWStr)] string lpszFileNameInZip, [MarshalAs(UnmanagedType.I4)] CompressingLevel iComprLevel, 
			[MarshalAs(UnmanagedType.I4)] Smartness iSmartLevel, uint nBufSize, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder exception);

		/// <summary>
		/// open the file specified by index so that 
		/// user can read its uncompressed content by callng the read function
		/// </summary>
		/// <param name="nativeObject">the IntPtr of the class</param>
		/// <param name="uIndex">the file index</param>
		/// <param name="exception">the string contains a message describing the cause of the exception</param>
		/// <returns>ZIP_OK if successed, ZIP_PARAMERROR or ZIP_ERRNO or ZIP_BADZIPFILE or ZIP_BADPASSWORD if failed</returns>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "OpenFileInArchive")]
		internal static extern int OpenFileInArchive(IntPtr nativeObject, ulong uIndex, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder exception);

		/// <summary>
		/// close the opened file in zip 
		/// </summary>
		/// <param name="nativeObject">the IntPtr of the class</param>
		/// <param name="lpszFilePath">the file path for checking crc is OK, if not close the file after exception, you can pass in null or empty</param>
		/// <param name="bAfterException">whether close the file because of exception, if you try to close, lpszFilePath cannot be null or empty, 
		/// you must provide the file path for checking crc</param>
		/// <param name="exception">the string contains a message describing the cause of the exception</param>
		/// <returns>ZIP_OK if successed, ZIP_PARAMERROR or ZIP_ERRNO or ZIP_BADZIPFILE or ZIP_BADPASSWORD if failed</returns>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "CloseFileInArchive")]
		internal static extern int CloseFileInArchive(IntPtr nativeObject, [MarshalAs(UnmanagedType.LPWStr)] string lpszFilePath, 
			bool bAfterException, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder exception);

		/// <summary>
		/// set the current extracting password 
		/// </summary>
		/// <param name="nativeObject">the IntPtr of the class</param>
		/// <param name="lpszPassword">the password to be set</param>
		/// <param name="exception">the string contains a message describing the cause of the exception</param>
		/// <returns>true if succeed, false otherwise</returns>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "SetPassword")]
		internal static extern bool SetPassword(IntPtr nativeObject, [MarshalAs(UnmanagedType.LPWStr)] string lpszPassword, 
			[MarshalAs(UnmanagedType.LPWStr)] StringBuilder exception);

		#endregion

		#region Native some other methods
		/// <summary>
		/// native methods, do copy file in archive by index with combine or replace strategy into another archive
		/// copy the file with specified name in this archive to another archive, 
		/// if the file with specified name already exists in the other archive, combine the file to the other archive
		/// </summary>
		/// <param name="nativeObject">the IntPtr of the class</param>
		/// <param name="nativeOtherObject">the IntPtr of the another archive</param>
		/// <param name="index">the file index to be copied into another archive</param>
		/// <param name="exception">the string contains a message describing the cause of the exception</param>
		/// <returns>true if successed, false otherwise</returns>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "GetFromArchive")]
		internal static extern int GetFromArchive(IntPtr nativeObject, IntPtr nativeOtherObject, ulong index, 
			[MarshalAs(UnmanagedType.LPWStr)] StringBuilder exception);

		/// <summary>
		/// remove a file in the zip archive by the file index so as to the whole offset will not be disturbed, 
		/// this is fast than compressing the folder to reduce the file size because the size is kept left as usual
		/// </summary>
		/// <remarks>
		/// prototype of the RemoveFile: int RemoveFile(uLong index)@uLong: the file index to remove@return int: result, 0 if succeed, non-zero num otherwise
		/// </remarks>
		/// <param name="nativeObject">the IntPtr of the class</param>
		/// <param name="index">the file index to remove in the archive</param>
		/// <param name="exception">the string contains a message describing the cause of the exception</param>
		/// <returns>0 if successed, non-zero num otherwise, that is 1 bad parameters, 2 file not found, 3 fail to open archive, 4 fail to open temp archive, 5 fail to backup original archive, 6 fail to copy file data, 7 fail to remove original archive, 8 fail to rename temp archive, 9 fail to reopen archive</returns>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "RemoveFile")]
		internal static extern int RemoveFile(IntPtr nativeObject, ulong index, 
			[MarshalAs(UnmanagedType.LPWStr)] StringBuilder exception);
		#endregion

		#region Native methods for file header
		#region static method
		/// <summary>
		/// get the file name of header if exists
		/// </summary>
		/// <param name="nativeHeader">the handle to the file info</param>
		/// <param name="exception">the handle to the exception string</param>
		/// <returns>the string pointer to the string having the file name, this string should eventually be deleted by GlobalFree function, at least, one must call the SetFilename function</returns>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "GetFilenameOfHeader")]
		internal static extern IntPtr GetFilenameOfHeader(IntPtr nativeHeader, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder exception);

		/// <summary>
		/// determine whether the file of this header is encrypted or not
		/// </summary>
		/// <param name="nativeHeader">the handle to the file info</param>
		/// <param name="exception">the handle to the exception string</param>
		/// <returns>true if encrypted, false otherwise</returns>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "IsEncrypted")]
		internal static extern bool IsEncrypted(IntPtr nativeHeader, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder exception);
		#endregion

		#region member methods
		/// <summary>
		/// get the uncompressed size of the file from the header if exists
		/// </summary>
		/// <param name="nativeHeader">the handle to the file info</param>
		/// <returns>the uncompressed size of file to the string</returns>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "GetUncompressedSize")]
		internal static extern ulong GetUncompressedSize(IntPtr nativeHeader);

		/// <summary>
		/// get the compressed size of the file from the header if exists
		/// </summary>
		/// <param name="nativeHeader">the handle to the file info</param>
		/// <returns>the compressed size of file to the string</returns>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "GetCompressedSize")]
		internal static extern ulong GetCompressedSize(IntPtr nativeHeader);

		/// <summary>
		/// get the time of the file from the header if exists
		/// </summary>
		/// <param name="nativeHeader">the handle to the file info</param>
		/// <returns>the time stamp of the file to the string, under Win32, unzFile nativeObject: the FileTime struct</returns>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "GetTime")]
		internal static extern long GetTime(IntPtr nativeHeader);
		#endregion
		#endregion

		#region Segmentation manipulation
		/// <summary>
		/// Gets the Native Zip Archive Segment Filename of a NativeZipSegmCallback
		/// </summary>
		/// <param name="nativeObject">the IntPtr of the class</param>
		/// <returns>the filename currently used by ZIP.</returns>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "GetFilenameOfNativeZipSegmCallback")]
		internal static extern IntPtr GetFilenameOfNativeZipSegmCallback(IntPtr nativeObject);

		/// <summary>
		/// Sets the Filename of the Segmentation.
		/// </summary>
		/// <remarks>
		/// If we are asked to span to another ZIP file, we have a chance to change the filename.
		/// </remarks>
		/// <param name="nativeObject">the IntPtr of the class</param>
		/// <param name="newFilename">the filename to use for the next ZIP part.</param>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "SetFilenameOfNativeZipSegmCallback")]
		internal static extern void SetFilenameOfNativeZipSegmCallback(IntPtr nativeObject, [MarshalAs(UnmanagedType.LPWStr)] string newFilename);

		/// <summary>
		/// Gets the Needed Volume of a NativeZipSegmCallback
		/// </summary>
		/// <param name="nativeObject">the IntPtr of the class</param>
		/// <returns>the number of the volume needed.</returns>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "GetNeededVolumeOfNativeZipSegmCallback")]
		internal static extern uint GetNeededVolumeOfNativeZipSegmCallback(IntPtr nativeObject);

		/// <summary>
		/// Gets the Native Zip Archive Segment BaseFilename of a NativeZipSegmCallback
		/// </summary>
		/// <param name="nativeObject">the IntPtr of the class</param>
		/// <returns>the base name of the filename to be used for creating new .zipx part.</returns>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "GetBaseFilenameOfNativeZipSegmCallback")]
		internal static extern IntPtr GetBaseFilenameOfNativeZipSegmCallback(IntPtr nativeObject);
				
		/// <summary>
		/// Tells whether NativeZipSegmCallback is for last volume.
		/// </summary>
		/// <param name="nativeObject">the IntPtr of the class</param>
		/// <returns>indicates whether this is the last part to span.</returns>
		[DllImport(ZIPARCHIVE_DLL, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Auto, EntryPoint = "IsLastMediumOfNativeZipSegmCallback")]
		internal static extern bool IsLastMediumOfNativeZipSegmCallback(IntPtr nativeObject);
		#endregion
		#endregion	// end of methods for Zip Archive
	}
}
