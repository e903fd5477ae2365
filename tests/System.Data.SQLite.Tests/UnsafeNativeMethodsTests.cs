/*
 * These xUnit tests call SQLite's native entry points directly through UnsafeNativeMethods and
 * check its raw result codes. Each test instance opens a fresh database in its own temporary
 * directory in the constructor, and Dispose closes it and deletes that directory, so tests share
 * no data. Statements go through Prepare, then step, then finalize, in that order.
 */
namespace System.Data.SQLite.Tests
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using Xunit;
    using N = System.Data.SQLite.UnsafeNativeMethods;

    public class UnsafeNativeMethodsTests : IDisposable
    {
        /// <summary>
        /// TRANSIENT is SQLite's destructor value that makes it copy a bound buffer before the bind
        /// call returns.
        /// </summary>
        const int OK = 0, ERROR = 1, ROW = 100, DONE = 101, TRANSIENT = -1;
        readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        IntPtr db;

        public UnsafeNativeMethodsTests()
        {
            Directory.CreateDirectory(dir);
            // READWRITE | CREATE
            Assert.Equal(OK, N.sqlite3_open_v2(Utf8Z(Path.Combine(dir, "test.db")), out db, 0x2 | 0x4, IntPtr.Zero));
        }

        public void Dispose()
        {
            // Closing first releases the database file so the directory can be deleted; the
            // assertion also fails if a test leaves a statement unfinalized.
            Assert.Equal(OK, N.sqlite3_close(db));
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The native API expects NUL-terminated UTF-8.
        /// </summary>
        static byte[] Utf8Z(string s) => Encoding.UTF8.GetBytes(s + "\0");

        /// <summary>
        /// Reads exactly n bytes instead of stopping at a terminator, so callers pass the length
        /// from sqlite3_column_bytes.
        /// </summary>
        static string Utf8(IntPtr p, int n)
        {
            var b = new byte[n];
            Marshal.Copy(p, b, 0, n);
            return Encoding.UTF8.GetString(b);
        }

        int Prepare(string sql, out IntPtr stmt)
        {
            byte[] bytes = Utf8Z(sql);
            IntPtr p = Marshal.AllocHGlobal(bytes.Length);
            try
            {
                Marshal.Copy(bytes, 0, p, bytes.Length);
                // A length of -1 makes SQLite read up to the terminator that Utf8Z adds; the tail
                // pointer into the freed buffer is discarded.
                return N.sqlite3_prepare(db, p, -1, out stmt, out IntPtr rest);
            }
            finally { Marshal.FreeHGlobal(p); }
        }

        [Fact]
        public void CreatesInsertsWithBoundParametersAndReadsTheRowBack()
        {
            Assert.Equal(OK, Prepare("CREATE TABLE t(id INTEGER, name TEXT, score REAL, data BLOB)", out IntPtr stmt));
            Assert.Equal(DONE, N.sqlite3_step(stmt));
            Assert.Equal(OK, N.sqlite3_finalize(stmt));

            Assert.Equal(OK, Prepare("INSERT INTO t VALUES(:id, :name, ?, ?)", out stmt));
            // Named and anonymous parameters are numbered together from 1, left to right, so :name
            // is 2.
            Assert.Equal(4, N.sqlite3_bind_parameter_count(stmt));
            int name = N.sqlite3_bind_parameter_index(stmt, Utf8Z(":name"));
            Assert.Equal(2, name);
            // "Zürich" is seven UTF-8 bytes, and that byte count, not six characters, is passed.
            byte[] text = Encoding.UTF8.GetBytes("Zürich");
            // 1L << 40 = 1099511627776 exceeds 32 bits.
            Assert.Equal(OK, N.sqlite3_bind_int64(stmt, 1, 1L << 40));
            Assert.Equal(OK, N.sqlite3_bind_text(stmt, name, text, text.Length, (IntPtr)TRANSIENT));
            Assert.Equal(OK, N.sqlite3_bind_double(stmt, 3, 2.5));
            Assert.Equal(OK, N.sqlite3_bind_blob(stmt, 4, new byte[] { 0, 7, 255 }, 3, (IntPtr)TRANSIENT));
            Assert.Equal(DONE, N.sqlite3_step(stmt));
            Assert.Equal(1, N.sqlite3_changes(db));
            Assert.Equal(OK, N.sqlite3_finalize(stmt));

            Assert.Equal(OK, Prepare("SELECT id, name, score, data FROM t", out stmt));
            Assert.Equal(ROW, N.sqlite3_step(stmt));
            Assert.Equal(4, N.sqlite3_column_count(stmt));
            Assert.Equal(TypeAffinity.Int64, N.sqlite3_column_type(stmt, 0));
            Assert.Equal(1L << 40, N.sqlite3_column_int64(stmt, 0));
            Assert.Equal(TypeAffinity.Text, N.sqlite3_column_type(stmt, 1));
            IntPtr p = N.sqlite3_column_text(stmt, 1);
            Assert.Equal("Zürich", Utf8(p, N.sqlite3_column_bytes(stmt, 1)));
            Assert.Equal(2.5, N.sqlite3_column_double(stmt, 2));
            p = N.sqlite3_column_blob(stmt, 3);
            var blob = new byte[N.sqlite3_column_bytes(stmt, 3)];
            Marshal.Copy(p, blob, 0, blob.Length);
            Assert.Equal(new byte[] { 0, 7, 255 }, blob);
            // A second step returning DONE shows exactly one row was inserted.
            Assert.Equal(DONE, N.sqlite3_step(stmt));
            Assert.Equal(OK, N.sqlite3_finalize(stmt));
        }

        [Fact]
        public void BadSqlGivesAnErrorCodeAndMessage()
        {
            Assert.Equal(ERROR, Prepare("SELEKT 1", out IntPtr stmt));
            // A failed prepare leaves no statement, so there is nothing to finalize.
            Assert.Equal(IntPtr.Zero, stmt);
            Assert.Contains("syntax error", Marshal.PtrToStringAnsi(N.sqlite3_errmsg(db)));
        }
    }
}
