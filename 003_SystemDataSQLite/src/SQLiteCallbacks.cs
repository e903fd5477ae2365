namespace System.Data.SQLite
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// A user function's step: the context, the number of arguments and the array of sqlite3_value pointers.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void SQLiteCallback(IntPtr context, int nArgs, IntPtr argsptr);

	/// <summary>
	/// The end of an aggregate function.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void SQLiteFinalCallback(IntPtr context);

	/// <summary>
	/// Compares two strings of the given byte lengths: negative, zero or positive.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate int SQLiteCollation(IntPtr puser, int len1, IntPtr pv1, int len2, IntPtr pv2);

	/// <summary>
	/// A row was inserted, updated or deleted: the operation code, the UTF-8 database and table names and the rowid.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void SQLiteUpdateCallback(IntPtr puser, int type, IntPtr database, IntPtr table, long rowid);

	/// <summary>
	/// A transaction is about to commit; non-zero turns it into a rollback.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate int SQLiteCommitCallback(IntPtr puser);

	/// <summary>
	/// A transaction was rolled back.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void SQLiteRollbackCallback(IntPtr puser);
}
