/*
 * Binds the SQLite C API to sqlite3.dll through P/Invoke for a Windows process, with one extern
 * method per C function, in the same names, signatures and order as UnsafeNativeMethods_Linux32.
 * Every entry states the Cdecl convention, which the DLL's exports and the Cdecl callback
 * delegates share. Names and SQL go in as UTF-8 byte arrays or as LPWStr strings marshalled as
 * UTF-16. Text comes back as engine-owned IntPtr values for the caller to decode. The runtime
 * looks up each export on its first call, so a function the DLL lacks fails only when it is used.
 */
namespace System.Data.SQLite
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The p/Invoke bindings of UnsafeNativeMethods to the native sqlite3 library of a 32-bit Windows process.
	/// </summary>
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static class UnsafeNativeMethods_Win32
	{
		/// <summary>
		/// Found by the Windows DLL search, which starts in the application's directory. On 32-bit
		/// Windows a DllImport without a calling convention defaults to stdcall, so the explicit
		/// Cdecl on every entry below keeps the stack balanced against the C exports.
		/// </summary>
		private const string SQLITE_DLL = "sqlite3.dll";

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_close(IntPtr db);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_create_function(IntPtr db, byte[] strName, int nArgs, int nType, IntPtr pvUser, SQLiteCallback func, SQLiteCallback fstep, SQLiteFinalCallback ffinal);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_finalize(IntPtr stmt);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_open_v2(byte[] utf8Filename, out IntPtr db, int flags, IntPtr vfs);

		/// <summary>
		/// LPWStr passes fileName as a NUL-terminated UTF-16 buffer that is valid only during the
		/// call; a database newly created this way uses UTF-16 in native byte order as its text
		/// encoding.
		/// </summary>
		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_open16([MarshalAs(UnmanagedType.LPWStr)] string fileName, out IntPtr db);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_reset(IntPtr stmt);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_bind_parameter_name(IntPtr stmt, int index);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_column_database_name(IntPtr stmt, int index);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_column_database_name16(IntPtr stmt, int index);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_column_decltype(IntPtr stmt, int index);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_column_decltype16(IntPtr stmt, int index);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_column_name(IntPtr stmt, int index);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_column_name16(IntPtr stmt, int index);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_column_origin_name(IntPtr stmt, int index);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_column_origin_name16(IntPtr stmt, int index);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_column_table_name(IntPtr stmt, int index);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_column_table_name16(IntPtr stmt, int index);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_column_text(IntPtr stmt, int index);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_column_text16(IntPtr stmt, int index);

		/// <summary>
		/// The UTF-8 message describes the last failed call on the connection and is replaced by
		/// the next call, so it must be read right after the failure.
		/// </summary>
		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_errmsg(IntPtr db);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_prepare(IntPtr db, IntPtr pSql, int nBytes, out IntPtr stmt, out IntPtr ptrRemain);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_table_column_metadata(IntPtr db, byte[] dbName, byte[] tblName, byte[] colName, out IntPtr ptrDataType, out IntPtr ptrCollSeq, out int notNull, out int primaryKey, out int autoInc);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_value_text(IntPtr p);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_value_text16(IntPtr p);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_libversion();

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void sqlite3_interrupt(IntPtr db);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_changes(IntPtr db);

		/// <summary>
		/// Installs a handler that retries a locked database until ms milliseconds have passed;
		/// zero or a negative value removes the handler, so a lock then fails at once with
		/// SQLITE_BUSY.
		/// </summary>
		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_busy_timeout(IntPtr db, int ms);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_bind_blob(IntPtr stmt, int index, byte[] value, int nSize, IntPtr nTransient);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_bind_double(IntPtr stmt, int index, double value);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_bind_int(IntPtr stmt, int index, int value);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_bind_int64(IntPtr stmt, int index, long value);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_bind_null(IntPtr stmt, int index);

		/// <summary>
		/// nlen counts bytes of UTF-8, not characters, and a negative value reads up to the first
		/// zero byte. As with bind_blob, the destructor must make the engine copy the data, because
		/// the array is unpinned after the call.
		/// </summary>
		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_bind_text(IntPtr stmt, int index, byte[] value, int nlen, IntPtr pvReserved);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_bind_parameter_count(IntPtr stmt);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_bind_parameter_index(IntPtr stmt, byte[] strName);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_column_count(IntPtr stmt);

		/// <summary>
		/// Returns SQLITE_ROW (100) while a result row is ready, SQLITE_DONE (101) when the
		/// statement has finished, or an error code.
		/// </summary>
		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_step(IntPtr stmt);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern double sqlite3_column_double(IntPtr stmt, int index);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_column_int(IntPtr stmt, int index);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern long sqlite3_column_int64(IntPtr stmt, int index);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_column_blob(IntPtr stmt, int index);

		/// <summary>
		/// Call this after sqlite3_column_text or sqlite3_column_blob, not before: reading the text
		/// can convert the value, and the byte count describes the converted form.
		/// </summary>
		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_column_bytes(IntPtr stmt, int index);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern TypeAffinity sqlite3_column_type(IntPtr stmt, int index);

		/// <summary>
		/// nType picks the encoding in which the engine passes strings to the comparer, with
		/// SQLITE_UTF8 as 1. In the callback, len1 and len2 are byte counts, because the strings
		/// are given by length and need not end in a zero byte. The delegate must outlive its
		/// registration.
		/// </summary>
		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_create_collation(IntPtr db, byte[] strName, int nType, IntPtr pvUser, SQLiteCollation func);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_aggregate_count(IntPtr context);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_value_blob(IntPtr p);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_value_bytes(IntPtr p);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern double sqlite3_value_double(IntPtr p);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_value_int(IntPtr p);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern long sqlite3_value_int64(IntPtr p);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern TypeAffinity sqlite3_value_type(IntPtr p);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void sqlite3_result_blob(IntPtr context, byte[] value, int nSize, IntPtr pvReserved);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void sqlite3_result_double(IntPtr context, double value);

		/// <summary>
		/// nLen is a byte count, and a negative value takes the message up to its first zero byte;
		/// the engine keeps its own copy, so the array may be released after the call.
		/// </summary>
		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void sqlite3_result_error(IntPtr context, byte[] strErr, int nLen);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void sqlite3_result_int(IntPtr context, int value);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void sqlite3_result_int64(IntPtr context, long value);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void sqlite3_result_null(IntPtr context);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void sqlite3_result_text(IntPtr context, byte[] value, int nLen, IntPtr pvReserved);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_aggregate_context(IntPtr context, int nBytes);

		/// <summary>
		/// nlen is in bytes, so a string of n characters passes 2n, or a negative value to stop at
		/// the terminator. The marshalled UTF-16 buffer is valid only during the call, so the
		/// destructor must again make the engine copy.
		/// </summary>
		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_bind_text16(IntPtr stmt, int index, [MarshalAs(UnmanagedType.LPWStr)] string value, int nlen, IntPtr pvReserved);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void sqlite3_result_error16(IntPtr context, [MarshalAs(UnmanagedType.LPWStr)] string strName, int nLen);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void sqlite3_result_text16(IntPtr context, [MarshalAs(UnmanagedType.LPWStr)] string strName, int nLen, IntPtr pvReserved);

		/// <summary>
		/// This and sqlite3_rekey exist only in builds with encryption support. Because exports are
		/// looked up on first call, a DLL without them raises EntryPointNotFoundException only when
		/// a key is set.
		/// </summary>
		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_key(IntPtr db, byte[] key, int keylen);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_rekey(IntPtr db, byte[] key, int keylen);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_update_hook(IntPtr db, SQLiteUpdateCallback func, IntPtr pvUser);

		/// <summary>
		/// Replaces the connection's previous commit hook and returns its pvUser, and a null
		/// delegate removes the hook. The delegate must stay referenced while it is installed,
		/// because the engine calls its thunk on every commit.
		/// </summary>
		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_commit_hook(IntPtr db, SQLiteCommitCallback func, IntPtr pvUser);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_rollback_hook(IntPtr db, SQLiteRollbackCallback func, IntPtr pvUser);

		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_db_handle(IntPtr stmt);

		/// <summary>
		/// With IntPtr.Zero as stmt, returns the connection's first prepared statement; with a
		/// statement, returns the next one, and IntPtr.Zero marks the end.
		/// </summary>
		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr sqlite3_next_stmt(IntPtr db, IntPtr stmt);

		/// <summary>
		/// Runs each statement of the NUL-terminated UTF-8 strSql in turn and stops at the first
		/// error. With IntPtr.Zero as pvCallback no row callback is made, and on failure errMsg
		/// receives a message allocated by the engine.
		/// </summary>
		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_exec(IntPtr db, byte[] strSql, IntPtr pvCallback, IntPtr pvParam, out IntPtr errMsg);

		/// <summary>
		/// Returns non-zero while the connection is in autocommit mode, that is, while no explicit
		/// transaction is open.
		/// </summary>
		[DllImport(SQLITE_DLL, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int sqlite3_get_autocommit(IntPtr db);
	}
}
