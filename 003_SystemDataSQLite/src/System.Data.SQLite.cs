/*
 * Routes each native SQLite call to one of three platform-specific binding classes, picking the
 * class again at every call. Every wrapper first checks Environment.OSVersion.Platform for Unix
 * and uses UnsafeNativeMethods_Linux32 there. Otherwise it asks Is64 whether the process uses
 * 8-byte pointers and picks the Win64 or Win32 class. Arguments, out parameters and return values
 * pass through unchanged, so handles returned by one wrapper, such as a database or statement
 * IntPtr, are handed back by the caller to the others. Nothing is cached and the class holds no
 * state of its own.
 */
using System;
using System.Data.SQLite;

namespace System.Data.SQLite
{
	/// <summary>
	/// Static facade whose methods mirror the signatures of the three target classes. Callers never
	/// name a platform class directly, and adding a native call means adding the same three-way
	/// dispatch here.
	/// </summary>
	internal static class UnsafeNativeMethods
	{
		/// <summary>
		/// Takes a database handle, as filled in by sqlite3_open_v2 or sqlite3_open16, and returns
		/// the target's integer result code untouched.
		/// </summary>
		internal static int sqlite3_close(IntPtr db)
		{
			// The Unix test runs before the pointer-size test, so on Unix the Linux32 class is
			// used whatever IntPtr.Size is. For example, a 64-bit Linux process still reaches
			// UnsafeNativeMethods_Linux32.
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_close(db);
			}
			// Reached only off Unix: an 8-byte IntPtr selects the Win64 class.
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_close(db);
			}
			// Fallthrough for non-Unix processes whose pointers are not 8 bytes, for example a
			// 32-bit Windows process with IntPtr.Size 4.
			return UnsafeNativeMethods_Win32.sqlite3_close(db);
		}

		/// <summary>
		/// Registers a function on db through delegates handed to native code. The caller must keep
		/// func, fstep and ffinal referenced while they are registered, or the garbage collector
		/// may collect them while native code still calls them. strName is already encoded bytes,
		/// so the caller chooses the name's encoding.
		/// </summary>
		internal static int sqlite3_create_function(IntPtr db, byte[] strName, int nArgs, int nType, IntPtr pvUser, SQLiteCallback func, SQLiteCallback fstep, SQLiteFinalCallback ffinal)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_create_function(db, strName, nArgs, nType, pvUser, func, fstep, ffinal);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_create_function(db, strName, nArgs, nType, pvUser, func, fstep, ffinal);
			}
			return UnsafeNativeMethods_Win32.sqlite3_create_function(db, strName, nArgs, nType, pvUser, func, fstep, ffinal);
		}

		/// <summary>
		/// Releases a statement handle from sqlite3_prepare. Afterwards that handle must not reach
		/// sqlite3_step, sqlite3_reset or any column reader.
		/// </summary>
		internal static int sqlite3_finalize(IntPtr stmt)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_finalize(stmt);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_finalize(stmt);
			}
			return UnsafeNativeMethods_Win32.sqlite3_finalize(stmt);
		}

		/// <summary>
		/// The filename arrives as bytes already encoded by the caller, and flags and vfs pass
		/// straight through. The handle comes back through the out parameter, which each branch
		/// assigns by forwarding it to its target.
		/// </summary>
		internal static int sqlite3_open_v2(byte[] utf8Filename, out IntPtr db, int flags, IntPtr vfs)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_open_v2(utf8Filename, out db, flags, vfs);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_open_v2(utf8Filename, out db, flags, vfs);
			}
			return UnsafeNativeMethods_Win32.sqlite3_open_v2(utf8Filename, out db, flags, vfs);
		}

		/// <summary>
		/// Takes a managed string instead of bytes, so turning it into native text is left to the
		/// marshalling declared on the target class.
		/// </summary>
		internal static int sqlite3_open16(string fileName, out IntPtr db)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_open16(fileName, out db);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_open16(fileName, out db);
			}
			return UnsafeNativeMethods_Win32.sqlite3_open16(fileName, out db);
		}

		/// <summary>
		/// Rewinds a prepared statement so it can be stepped again, typically after rebinding.
		/// Unlike sqlite3_finalize, this leaves the handle valid.
		/// </summary>
		internal static int sqlite3_reset(IntPtr stmt)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_reset(stmt);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_reset(stmt);
			}
			return UnsafeNativeMethods_Win32.sqlite3_reset(stmt);
		}

		/// <summary>
		/// Returns a raw pointer rather than a string, so the caller marshals the text itself. An
		/// unnamed parameter can yield IntPtr.Zero, which must be checked before reading.
		/// </summary>
		internal static IntPtr sqlite3_bind_parameter_name(IntPtr stmt, int index)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_bind_parameter_name(stmt, index);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_bind_parameter_name(stmt, index);
			}
			return UnsafeNativeMethods_Win32.sqlite3_bind_parameter_name(stmt, index);
		}

		/// <summary>
		/// Pointer to the name of the database a result column comes from. The plain form yields
		/// UTF-8 text and the 16 form UTF-16, so the caller must decode with the matching encoding.
		/// </summary>
		internal static IntPtr sqlite3_column_database_name(IntPtr stmt, int index)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_column_database_name(stmt, index);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_column_database_name(stmt, index);
			}
			return UnsafeNativeMethods_Win32.sqlite3_column_database_name(stmt, index);
		}

		/// <summary>
		/// UTF-16 counterpart of sqlite3_column_database_name, dispatched the same way.
		/// </summary>
		internal static IntPtr sqlite3_column_database_name16(IntPtr stmt, int index)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_column_database_name16(stmt, index);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_column_database_name16(stmt, index);
			}
			return UnsafeNativeMethods_Win32.sqlite3_column_database_name16(stmt, index);
		}

		/// <summary>
		/// Declared type text of the result column at index, with column indices counted from zero.
		/// An expression column has no declared type and can give IntPtr.Zero.
		/// </summary>
		internal static IntPtr sqlite3_column_decltype(IntPtr stmt, int index)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_column_decltype(stmt, index);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_column_decltype(stmt, index);
			}
			return UnsafeNativeMethods_Win32.sqlite3_column_decltype(stmt, index);
		}

		/// <summary>
		/// UTF-16 form of sqlite3_column_decltype; decode it as two bytes per code unit.
		/// </summary>
		internal static IntPtr sqlite3_column_decltype16(IntPtr stmt, int index)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_column_decltype16(stmt, index);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_column_decltype16(stmt, index);
			}
			return UnsafeNativeMethods_Win32.sqlite3_column_decltype16(stmt, index);
		}

		/// <summary>
		/// Result column name as a native pointer. The text belongs to the statement, so the caller
		/// copies it into a managed string before finalizing.
		/// </summary>
		internal static IntPtr sqlite3_column_name(IntPtr stmt, int index)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_column_name(stmt, index);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_column_name(stmt, index);
			}
			return UnsafeNativeMethods_Win32.sqlite3_column_name(stmt, index);
		}

		/// <summary>
		/// UTF-16 form of sqlite3_column_name, with the same lifetime limit.
		/// </summary>
		internal static IntPtr sqlite3_column_name16(IntPtr stmt, int index)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_column_name16(stmt, index);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_column_name16(stmt, index);
			}
			return UnsafeNativeMethods_Win32.sqlite3_column_name16(stmt, index);
		}

		/// <summary>
		/// Name of the underlying table column a result column was read from. It may be IntPtr.Zero
		/// for computed columns.
		/// </summary>
		internal static IntPtr sqlite3_column_origin_name(IntPtr stmt, int index)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_column_origin_name(stmt, index);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_column_origin_name(stmt, index);
			}
			return UnsafeNativeMethods_Win32.sqlite3_column_origin_name(stmt, index);
		}

		/// <summary>
		/// UTF-16 form of sqlite3_column_origin_name.
		/// </summary>
		internal static IntPtr sqlite3_column_origin_name16(IntPtr stmt, int index)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_column_origin_name16(stmt, index);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_column_origin_name16(stmt, index);
			}
			return UnsafeNativeMethods_Win32.sqlite3_column_origin_name16(stmt, index);
		}

		/// <summary>
		/// Table a result column was read from, as a native pointer that may be zero for
		/// expressions.
		/// </summary>
		internal static IntPtr sqlite3_column_table_name(IntPtr stmt, int index)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_column_table_name(stmt, index);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_column_table_name(stmt, index);
			}
			return UnsafeNativeMethods_Win32.sqlite3_column_table_name(stmt, index);
		}

		/// <summary>
		/// UTF-16 form of sqlite3_column_table_name.
		/// </summary>
		internal static IntPtr sqlite3_column_table_name16(IntPtr stmt, int index)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_column_table_name16(stmt, index);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_column_table_name16(stmt, index);
			}
			return UnsafeNativeMethods_Win32.sqlite3_column_table_name16(stmt, index);
		}

		/// <summary>
		/// Text of a column in the current row. The pointer is meaningful only after sqlite3_step
		/// has produced a row, and the byte count comes from sqlite3_column_bytes.
		/// </summary>
		internal static IntPtr sqlite3_column_text(IntPtr stmt, int index)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_column_text(stmt, index);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_column_text(stmt, index);
			}
			return UnsafeNativeMethods_Win32.sqlite3_column_text(stmt, index);
		}

		/// <summary>
		/// UTF-16 text of the current row's column. Its length in bytes is twice the number of
		/// UTF-16 code units.
		/// </summary>
		internal static IntPtr sqlite3_column_text16(IntPtr stmt, int index)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_column_text16(stmt, index);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_column_text16(stmt, index);
			}
			return UnsafeNativeMethods_Win32.sqlite3_column_text16(stmt, index);
		}

		/// <summary>
		/// Message for the most recent failed call on db. Read it before another call on the same
		/// handle replaces it.
		/// </summary>
		internal static IntPtr sqlite3_errmsg(IntPtr db)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_errmsg(db);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_errmsg(db);
			}
			return UnsafeNativeMethods_Win32.sqlite3_errmsg(db);
		}

		/// <summary>
		/// pSql points at already-encoded SQL and nBytes gives its length. ptrRemain receives where
		/// parsing stopped, so a buffer holding several statements is compiled by preparing again
		/// from that pointer. For "A; B", the first call compiles A and leaves ptrRemain at " B".
		/// </summary>
		internal static int sqlite3_prepare(IntPtr db, IntPtr pSql, int nBytes, out IntPtr stmt, out IntPtr ptrRemain)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_prepare(db, pSql, nBytes, out stmt, out ptrRemain);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_prepare(db, pSql, nBytes, out stmt, out ptrRemain);
			}
			return UnsafeNativeMethods_Win32.sqlite3_prepare(db, pSql, nBytes, out stmt, out ptrRemain);
		}

		/// <summary>
		/// Looks up one column by database, table and column names passed as byte arrays. The two
		/// pointer outs return text, and notNull, primaryKey and autoInc are int flags where
		/// non-zero means set.
		/// </summary>
		internal static int sqlite3_table_column_metadata(IntPtr db, byte[] dbName, byte[] tblName, byte[] colName, out IntPtr ptrDataType, out IntPtr ptrCollSeq, out int notNull, out int primaryKey, out int autoInc)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_table_column_metadata(db, dbName, tblName, colName, out ptrDataType, out ptrCollSeq, out notNull, out primaryKey, out autoInc);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_table_column_metadata(db, dbName, tblName, colName, out ptrDataType, out ptrCollSeq, out notNull, out primaryKey, out autoInc);
			}
			return UnsafeNativeMethods_Win32.sqlite3_table_column_metadata(db, dbName, tblName, colName, out ptrDataType, out ptrCollSeq, out notNull, out primaryKey, out autoInc);
		}

		/// <summary>
		/// Reads an argument inside a function or collation callback. p is one of the value
		/// pointers native code passes to the callback, not a statement handle.
		/// </summary>
		internal static IntPtr sqlite3_value_text(IntPtr p)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_value_text(p);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_value_text(p);
			}
			return UnsafeNativeMethods_Win32.sqlite3_value_text(p);
		}

		/// <summary>
		/// UTF-16 form of sqlite3_value_text, for the same callback argument pointers.
		/// </summary>
		internal static IntPtr sqlite3_value_text16(IntPtr p)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_value_text16(p);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_value_text16(p);
			}
			return UnsafeNativeMethods_Win32.sqlite3_value_text16(p);
		}

		/// <summary>
		/// Needs no handle, so it can be called before any database is opened. It still goes
		/// through the same platform and pointer-size test.
		/// </summary>
		internal static IntPtr sqlite3_libversion()
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_libversion();
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_libversion();
			}
			return UnsafeNativeMethods_Win32.sqlite3_libversion();
		}

		/// <summary>
		/// Void wrappers use an if/else-if chain instead of early returns, but the order of choice
		/// is the same: Unix first, then 8-byte pointers, then Win32.
		/// </summary>
		internal static void sqlite3_interrupt(IntPtr db)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				UnsafeNativeMethods_Linux32.sqlite3_interrupt(db);
			}
			else if (Is64())
			{
				UnsafeNativeMethods_Win64.sqlite3_interrupt(db);
			}
			else
			{
				UnsafeNativeMethods_Win32.sqlite3_interrupt(db);
			}
		}

		/// <summary>
		/// Number of rows changed by the most recently completed INSERT, UPDATE or DELETE on db.
		/// </summary>
		internal static int sqlite3_changes(IntPtr db)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_changes(db);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_changes(db);
			}
			return UnsafeNativeMethods_Win32.sqlite3_changes(db);
		}

		/// <summary>
		/// ms is in milliseconds. For example, 30000 lets work on a locked database be retried for
		/// up to 30 seconds before a busy code comes back.
		/// </summary>
		internal static int sqlite3_busy_timeout(IntPtr db, int ms)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_busy_timeout(db, ms);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_busy_timeout(db, ms);
			}
			return UnsafeNativeMethods_Win32.sqlite3_busy_timeout(db, ms);
		}

		/// <summary>
		/// Parameter index counts from one, unlike column indices. nSize is the number of bytes of
		/// value to bind, normally value.Length. nTransient is a destructor-mode value forwarded
		/// untouched.
		/// </summary>
		internal static int sqlite3_bind_blob(IntPtr stmt, int index, byte[] value, int nSize, IntPtr nTransient)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_bind_blob(stmt, index, value, nSize, nTransient);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_bind_blob(stmt, index, value, nSize, nTransient);
			}
			return UnsafeNativeMethods_Win32.sqlite3_bind_blob(stmt, index, value, nSize, nTransient);
		}

		/// <summary>
		/// Binds a double to the one-based parameter index and returns the target's result code.
		/// </summary>
		internal static int sqlite3_bind_double(IntPtr stmt, int index, double value)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_bind_double(stmt, index, value);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_bind_double(stmt, index, value);
			}
			return UnsafeNativeMethods_Win32.sqlite3_bind_double(stmt, index, value);
		}

		/// <summary>
		/// Binds a 32-bit value. Anything outside int range has to go through sqlite3_bind_int64.
		/// </summary>
		internal static int sqlite3_bind_int(IntPtr stmt, int index, int value)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_bind_int(stmt, index, value);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_bind_int(stmt, index, value);
			}
			return UnsafeNativeMethods_Win32.sqlite3_bind_int(stmt, index, value);
		}

		/// <summary>
		/// 64-bit counterpart of sqlite3_bind_int, for values that do not fit in 32 bits.
		/// </summary>
		internal static int sqlite3_bind_int64(IntPtr stmt, int index, long value)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_bind_int64(stmt, index, value);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_bind_int64(stmt, index, value);
			}
			return UnsafeNativeMethods_Win32.sqlite3_bind_int64(stmt, index, value);
		}

		/// <summary>
		/// Binds SQL NULL at index. No value argument is needed.
		/// </summary>
		internal static int sqlite3_bind_null(IntPtr stmt, int index)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_bind_null(stmt, index);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_bind_null(stmt, index);
			}
			return UnsafeNativeMethods_Win32.sqlite3_bind_null(stmt, index);
		}

		/// <summary>
		/// Text as pre-encoded bytes, with nlen as its length in bytes. A negative nlen makes the
		/// native side read up to the first zero byte.
		/// </summary>
		internal static int sqlite3_bind_text(IntPtr stmt, int index, byte[] value, int nlen, IntPtr pvReserved)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_bind_text(stmt, index, value, nlen, pvReserved);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_bind_text(stmt, index, value, nlen, pvReserved);
			}
			return UnsafeNativeMethods_Win32.sqlite3_bind_text(stmt, index, value, nlen, pvReserved);
		}

		/// <summary>
		/// Highest parameter index in the statement, so valid bind indices run from 1 to this
		/// count. For example, 3 allows indices 1, 2 and 3.
		/// </summary>
		internal static int sqlite3_bind_parameter_count(IntPtr stmt)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_bind_parameter_count(stmt);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_bind_parameter_count(stmt);
			}
			return UnsafeNativeMethods_Win32.sqlite3_bind_parameter_count(stmt);
		}

		/// <summary>
		/// Maps an encoded parameter name, prefix included, to its index. A result of 0 means the
		/// statement has no such parameter.
		/// </summary>
		internal static int sqlite3_bind_parameter_index(IntPtr stmt, byte[] strName)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_bind_parameter_index(stmt, strName);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_bind_parameter_index(stmt, strName);
			}
			return UnsafeNativeMethods_Win32.sqlite3_bind_parameter_index(stmt, strName);
		}

		/// <summary>
		/// Number of result columns, 0 for statements that return no rows. Valid column indices run
		/// from 0 to this count minus one.
		/// </summary>
		internal static int sqlite3_column_count(IntPtr stmt)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_column_count(stmt);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_column_count(stmt);
			}
			return UnsafeNativeMethods_Win32.sqlite3_column_count(stmt);
		}

		/// <summary>
		/// Advances the statement. The returned code tells the caller whether a row is ready for
		/// the column readers or the statement has run to completion.
		/// </summary>
		internal static int sqlite3_step(IntPtr stmt)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_step(stmt);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_step(stmt);
			}
			return UnsafeNativeMethods_Win32.sqlite3_step(stmt);
		}

		/// <summary>
		/// Reads the current row's column as a double. It is valid only while sqlite3_step reports
		/// a row.
		/// </summary>
		internal static double sqlite3_column_double(IntPtr stmt, int index)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_column_double(stmt, index);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_column_double(stmt, index);
			}
			return UnsafeNativeMethods_Win32.sqlite3_column_double(stmt, index);
		}

		/// <summary>
		/// Reads the column as a 32-bit int. Wider stored values need sqlite3_column_int64.
		/// </summary>
		internal static int sqlite3_column_int(IntPtr stmt, int index)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_column_int(stmt, index);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_column_int(stmt, index);
			}
			return UnsafeNativeMethods_Win32.sqlite3_column_int(stmt, index);
		}

		/// <summary>
		/// Reads the column as a 64-bit integer, the full range of SQLite integers.
		/// </summary>
		internal static long sqlite3_column_int64(IntPtr stmt, int index)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_column_int64(stmt, index);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_column_int64(stmt, index);
			}
			return UnsafeNativeMethods_Win32.sqlite3_column_int64(stmt, index);
		}

		/// <summary>
		/// Pointer to the column's blob bytes. Pair it with sqlite3_column_bytes to know how many
		/// to copy; an empty blob can give IntPtr.Zero.
		/// </summary>
		internal static IntPtr sqlite3_column_blob(IntPtr stmt, int index)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_column_blob(stmt, index);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_column_blob(stmt, index);
			}
			return UnsafeNativeMethods_Win32.sqlite3_column_blob(stmt, index);
		}

		/// <summary>
		/// Byte length of the current column's blob or text, used to size the managed copy of a
		/// column pointer.
		/// </summary>
		internal static int sqlite3_column_bytes(IntPtr stmt, int index)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_column_bytes(stmt, index);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_column_bytes(stmt, index);
			}
			return UnsafeNativeMethods_Win32.sqlite3_column_bytes(stmt, index);
		}

		/// <summary>
		/// The native result comes back already typed as TypeAffinity rather than int, so callers
		/// switch on the enum directly.
		/// </summary>
		internal static TypeAffinity sqlite3_column_type(IntPtr stmt, int index)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_column_type(stmt, index);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_column_type(stmt, index);
			}
			return UnsafeNativeMethods_Win32.sqlite3_column_type(stmt, index);
		}

		/// <summary>
		/// As with sqlite3_create_function, the SQLiteCollation delegate crosses into native code
		/// and must stay referenced for as long as the collation is registered.
		/// </summary>
		internal static int sqlite3_create_collation(IntPtr db, byte[] strName, int nType, IntPtr pvUser, SQLiteCollation func)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_create_collation(db, strName, nType, pvUser, func);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_create_collation(db, strName, nType, pvUser, func);
			}
			return UnsafeNativeMethods_Win32.sqlite3_create_collation(db, strName, nType, pvUser, func);
		}

		/// <summary>
		/// Row count fed to an aggregate so far. It is read from a function context, not a
		/// statement.
		/// </summary>
		internal static int sqlite3_aggregate_count(IntPtr context)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_aggregate_count(context);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_aggregate_count(context);
			}
			return UnsafeNativeMethods_Win32.sqlite3_aggregate_count(context);
		}

		/// <summary>
		/// Blob bytes of a callback argument. Pair it with sqlite3_value_bytes for the length.
		/// </summary>
		internal static IntPtr sqlite3_value_blob(IntPtr p)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_value_blob(p);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_value_blob(p);
			}
			return UnsafeNativeMethods_Win32.sqlite3_value_blob(p);
		}

		/// <summary>
		/// Byte length of a callback argument's blob or text.
		/// </summary>
		internal static int sqlite3_value_bytes(IntPtr p)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_value_bytes(p);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_value_bytes(p);
			}
			return UnsafeNativeMethods_Win32.sqlite3_value_bytes(p);
		}

		/// <summary>
		/// Reads a callback argument as a double.
		/// </summary>
		internal static double sqlite3_value_double(IntPtr p)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_value_double(p);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_value_double(p);
			}
			return UnsafeNativeMethods_Win32.sqlite3_value_double(p);
		}

		/// <summary>
		/// Reads a callback argument as a 32-bit int.
		/// </summary>
		internal static int sqlite3_value_int(IntPtr p)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_value_int(p);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_value_int(p);
			}
			return UnsafeNativeMethods_Win32.sqlite3_value_int(p);
		}

		/// <summary>
		/// Reads a callback argument as a 64-bit integer.
		/// </summary>
		internal static long sqlite3_value_int64(IntPtr p)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_value_int64(p);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_value_int64(p);
			}
			return UnsafeNativeMethods_Win32.sqlite3_value_int64(p);
		}

		/// <summary>
		/// Storage class of a callback argument, typed as TypeAffinity like sqlite3_column_type.
		/// </summary>
		internal static TypeAffinity sqlite3_value_type(IntPtr p)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_value_type(p);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_value_type(p);
			}
			return UnsafeNativeMethods_Win32.sqlite3_value_type(p);
		}

		/// <summary>
		/// Sets a callback's return value. The result wrappers are void because the outcome is
		/// written into context rather than handed back to the caller.
		/// </summary>
		internal static void sqlite3_result_blob(IntPtr context, byte[] value, int nSize, IntPtr pvReserved)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				UnsafeNativeMethods_Linux32.sqlite3_result_blob(context, value, nSize, pvReserved);
			}
			else if (Is64())
			{
				UnsafeNativeMethods_Win64.sqlite3_result_blob(context, value, nSize, pvReserved);
			}
			else
			{
				UnsafeNativeMethods_Win32.sqlite3_result_blob(context, value, nSize, pvReserved);
			}
		}

		/// <summary>
		/// Sets a double as the callback result on context.
		/// </summary>
		internal static void sqlite3_result_double(IntPtr context, double value)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				UnsafeNativeMethods_Linux32.sqlite3_result_double(context, value);
			}
			else if (Is64())
			{
				UnsafeNativeMethods_Win64.sqlite3_result_double(context, value);
			}
			else
			{
				UnsafeNativeMethods_Win32.sqlite3_result_double(context, value);
			}
		}

		/// <summary>
		/// strErr is encoded bytes and nLen its byte length. This reports an error from the
		/// callback instead of a value.
		/// </summary>
		internal static void sqlite3_result_error(IntPtr context, byte[] strErr, int nLen)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				UnsafeNativeMethods_Linux32.sqlite3_result_error(context, strErr, nLen);
			}
			else if (Is64())
			{
				UnsafeNativeMethods_Win64.sqlite3_result_error(context, strErr, nLen);
			}
			else
			{
				UnsafeNativeMethods_Win32.sqlite3_result_error(context, strErr, nLen);
			}
		}

		/// <summary>
		/// Sets a 32-bit int result on context.
		/// </summary>
		internal static void sqlite3_result_int(IntPtr context, int value)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				UnsafeNativeMethods_Linux32.sqlite3_result_int(context, value);
			}
			else if (Is64())
			{
				UnsafeNativeMethods_Win64.sqlite3_result_int(context, value);
			}
			else
			{
				UnsafeNativeMethods_Win32.sqlite3_result_int(context, value);
			}
		}

		/// <summary>
		/// Sets a 64-bit result on context, for values beyond int range.
		/// </summary>
		internal static void sqlite3_result_int64(IntPtr context, long value)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				UnsafeNativeMethods_Linux32.sqlite3_result_int64(context, value);
			}
			else if (Is64())
			{
				UnsafeNativeMethods_Win64.sqlite3_result_int64(context, value);
			}
			else
			{
				UnsafeNativeMethods_Win32.sqlite3_result_int64(context, value);
			}
		}

		/// <summary>
		/// Makes the callback return SQL NULL.
		/// </summary>
		internal static void sqlite3_result_null(IntPtr context)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				UnsafeNativeMethods_Linux32.sqlite3_result_null(context);
			}
			else if (Is64())
			{
				UnsafeNativeMethods_Win64.sqlite3_result_null(context);
			}
			else
			{
				UnsafeNativeMethods_Win32.sqlite3_result_null(context);
			}
		}

		/// <summary>
		/// Sets text given as encoded bytes; nLen is a byte count and pvReserved is forwarded
		/// unchanged.
		/// </summary>
		internal static void sqlite3_result_text(IntPtr context, byte[] value, int nLen, IntPtr pvReserved)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				UnsafeNativeMethods_Linux32.sqlite3_result_text(context, value, nLen, pvReserved);
			}
			else if (Is64())
			{
				UnsafeNativeMethods_Win64.sqlite3_result_text(context, value, nLen, pvReserved);
			}
			else
			{
				UnsafeNativeMethods_Win32.sqlite3_result_text(context, value, nLen, pvReserved);
			}
		}

		/// <summary>
		/// Per-aggregate scratch memory of nBytes tied to context. Later step calls in the same
		/// group get the same pointer back, which lets state carry from the step callbacks to the
		/// final one.
		/// </summary>
		internal static IntPtr sqlite3_aggregate_context(IntPtr context, int nBytes)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_aggregate_context(context, nBytes);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_aggregate_context(context, nBytes);
			}
			return UnsafeNativeMethods_Win32.sqlite3_aggregate_context(context, nBytes);
		}

		/// <summary>
		/// Unlike sqlite3_bind_text, value is a managed string, but nlen is still a byte count.
		/// That is two bytes per UTF-16 code unit, so "abc" needs 6.
		/// </summary>
		internal static int sqlite3_bind_text16(IntPtr stmt, int index, string value, int nlen, IntPtr pvReserved)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_bind_text16(stmt, index, value, nlen, pvReserved);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_bind_text16(stmt, index, value, nlen, pvReserved);
			}
			return UnsafeNativeMethods_Win32.sqlite3_bind_text16(stmt, index, value, nlen, pvReserved);
		}

		/// <summary>
		/// strName carries the error text as a managed string; nLen is its length in bytes.
		/// </summary>
		internal static void sqlite3_result_error16(IntPtr context, string strName, int nLen)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				UnsafeNativeMethods_Linux32.sqlite3_result_error16(context, strName, nLen);
			}
			else if (Is64())
			{
				UnsafeNativeMethods_Win64.sqlite3_result_error16(context, strName, nLen);
			}
			else
			{
				UnsafeNativeMethods_Win32.sqlite3_result_error16(context, strName, nLen);
			}
		}

		/// <summary>
		/// Sets UTF-16 text as the callback result. nLen counts bytes, as in sqlite3_bind_text16.
		/// </summary>
		internal static void sqlite3_result_text16(IntPtr context, string strName, int nLen, IntPtr pvReserved)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				UnsafeNativeMethods_Linux32.sqlite3_result_text16(context, strName, nLen, pvReserved);
			}
			else if (Is64())
			{
				UnsafeNativeMethods_Win64.sqlite3_result_text16(context, strName, nLen, pvReserved);
			}
			else
			{
				UnsafeNativeMethods_Win32.sqlite3_result_text16(context, strName, nLen, pvReserved);
			}
		}

		/// <summary>
		/// Passes a key as bytes plus keylen for db. The meaning of the key is decided entirely by
		/// the target.
		/// </summary>
		internal static int sqlite3_key(IntPtr db, byte[] key, int keylen)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_key(db, key, keylen);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_key(db, key, keylen);
			}
			return UnsafeNativeMethods_Win32.sqlite3_key(db, key, keylen);
		}

		/// <summary>
		/// Same shape as sqlite3_key, forwarding a new key and its length for an already-open db.
		/// </summary>
		internal static int sqlite3_rekey(IntPtr db, byte[] key, int keylen)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_rekey(db, key, keylen);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_rekey(db, key, keylen);
			}
			return UnsafeNativeMethods_Win32.sqlite3_rekey(db, key, keylen);
		}

		/// <summary>
		/// Installs func as the change callback on db and returns the pointer the target reports.
		/// The delegate must stay referenced while it is installed.
		/// </summary>
		internal static IntPtr sqlite3_update_hook(IntPtr db, SQLiteUpdateCallback func, IntPtr pvUser)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_update_hook(db, func, pvUser);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_update_hook(db, func, pvUser);
			}
			return UnsafeNativeMethods_Win32.sqlite3_update_hook(db, func, pvUser);
		}

		/// <summary>
		/// Installs a commit callback. Like the other hooks, it keeps the delegate referenced only
		/// through native code, so the caller must hold it.
		/// </summary>
		internal static IntPtr sqlite3_commit_hook(IntPtr db, SQLiteCommitCallback func, IntPtr pvUser)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_commit_hook(db, func, pvUser);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_commit_hook(db, func, pvUser);
			}
			return UnsafeNativeMethods_Win32.sqlite3_commit_hook(db, func, pvUser);
		}

		/// <summary>
		/// Installs a rollback callback, with the same delegate lifetime rule as the other hooks.
		/// </summary>
		internal static IntPtr sqlite3_rollback_hook(IntPtr db, SQLiteRollbackCallback func, IntPtr pvUser)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_rollback_hook(db, func, pvUser);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_rollback_hook(db, func, pvUser);
			}
			return UnsafeNativeMethods_Win32.sqlite3_rollback_hook(db, func, pvUser);
		}

		/// <summary>
		/// Recovers the database handle that owns a statement, so code holding only a statement can
		/// reach db-level calls such as sqlite3_errmsg.
		/// </summary>
		internal static IntPtr sqlite3_db_handle(IntPtr stmt)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_db_handle(stmt);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_db_handle(stmt);
			}
			return UnsafeNativeMethods_Win32.sqlite3_db_handle(stmt);
		}

		/// <summary>
		/// Passing IntPtr.Zero as stmt gives the first statement on db. Feeding each result back
		/// walks the list until a zero pointer ends it, for example to finalize leftover statements
		/// before sqlite3_close.
		/// </summary>
		internal static IntPtr sqlite3_next_stmt(IntPtr db, IntPtr stmt)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_next_stmt(db, stmt);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_next_stmt(db, stmt);
			}
			return UnsafeNativeMethods_Win32.sqlite3_next_stmt(db, stmt);
		}

		/// <summary>
		/// Runs encoded SQL text directly without a prepared statement. errMsg receives a pointer
		/// to native message text, or zero when there is none.
		/// </summary>
		internal static int sqlite3_exec(IntPtr db, byte[] strSql, IntPtr pvCallback, IntPtr pvParam, out IntPtr errMsg)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_exec(db, strSql, pvCallback, pvParam, out errMsg);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_exec(db, strSql, pvCallback, pvParam, out errMsg);
			}
			return UnsafeNativeMethods_Win32.sqlite3_exec(db, strSql, pvCallback, pvParam, out errMsg);
		}

		/// <summary>
		/// Non-zero while db is in autocommit mode and zero inside an explicit transaction. Callers
		/// can use it to check whether a transaction is open.
		/// </summary>
		internal static int sqlite3_get_autocommit(IntPtr db)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				return UnsafeNativeMethods_Linux32.sqlite3_get_autocommit(db);
			}
			if (Is64())
			{
				return UnsafeNativeMethods_Win64.sqlite3_get_autocommit(db);
			}
			return UnsafeNativeMethods_Win32.sqlite3_get_autocommit(db);
		}

		/// <summary>
		/// Pointer size belongs to the running process, not the OS. A 32-bit process on 64-bit
		/// Windows has IntPtr.Size 4 and so gets the Win32 class.
		/// </summary>
		private static bool Is64()
		{
			// Only exactly 8 counts as 64-bit; any other size falls back to false and the Win32
			// path.
			if (IntPtr.Size == 8)
			{
				return true;
			}
			return false;
		}
	}
}
