namespace System.Compressing
{
	using System;

	/// <summary>
	/// the open mode of an archive, passed as I4 to the native zip archive (Open)
	/// </summary>
	internal enum OpenMode
	{
	}

	/// <summary>
	/// how to close an archive after an exception, passed as I4 to the native zip archive (Close)
	/// </summary>
	internal enum CloseAfterException
	{
	}

	/// <summary>
	/// the case sensitivity of FindFile, passed as I4 to the native zip archive
	/// </summary>
	internal enum FileFindCaseSensitivity
	{
	}

	/// <summary>
	/// the smart level for compressing a file, passed as I4 to the native zip archive (AddNewFile)
	/// </summary>
	internal enum Smartness
	{
	}

	/// <summary>
	/// called by the native zip archive when a segmented archive needs another volume
	/// </summary>
	/// <param name="segmCallback">the native segmentation callback, read by the Get*/Set*OfNativeZipSegmCallback functions</param>
	/// <returns>true to go on, false to abort</returns>
	internal delegate bool NativeSplitCallback(IntPtr segmCallback);
}
