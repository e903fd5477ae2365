namespace System.Compressing
{
	using System;

	/// <summary>
	/// the open mode of an archive, passed as I4 to the native zip archive (Open)
	/// </summary>
	internal enum OpenMode
	{
		/// <summary>
		/// open an existing archive
		/// </summary>
		Open = 0,
		/// <summary>
		/// open an existing archive for reading only
		/// </summary>
		OpenReadOnly = 1,
		/// <summary>
		/// create a new archive
		/// </summary>
		Create = 2
	}

	/// <summary>
	/// how to close an archive after an exception, passed as I4 to the native zip archive (Close)
	/// </summary>
	internal enum CloseAfterException
	{
		/// <summary>
		/// normal close, no exception occurred
		/// </summary>
		None = 0,
		/// <summary>
		/// close after an exception, write nothing more
		/// </summary>
		AfterException = 1
	}

	/// <summary>
	/// the case sensitivity of FindFile, passed as I4 to the native zip archive
	/// </summary>
	internal enum FileFindCaseSensitivity
	{
		/// <summary>
		/// the default of the system
		/// </summary>
		Default = 0,
		/// <summary>
		/// case sensitive
		/// </summary>
		Sensitive = 1,
		/// <summary>
		/// case insensitive
		/// </summary>
		Insensitive = 2
	}

	/// <summary>
	/// the smart level for compressing a file, passed as I4 to the native zip archive (AddNewFile)
	/// </summary>
	internal enum Smartness
	{
		/// <summary>
		/// no smartness
		/// </summary>
		None = 0,
		/// <summary>
		/// store the file when compressing would make it larger
		/// </summary>
		CheckForEfficiency = 1
	}

	/// <summary>
	/// called by the native zip archive when a segmented archive needs another volume
	/// </summary>
	/// <param name="segmCallback">the native segmentation callback, read by the Get*/Set*OfNativeZipSegmCallback functions</param>
	/// <returns>true to go on, false to abort</returns>
	internal delegate bool NativeSplitCallback(IntPtr segmCallback);
}
