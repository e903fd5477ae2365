/*
 * Writes text lines to a file in batches: callers only enqueue into an in-memory buffer, and a
 * cyclic Dispatcher job flushes it at most once per MinimumTimeBetweenWrites. Each flush
 * timestamps the pending lines, puts them at the top of the file above earlier entries, and trims
 * the file tail to keep it under the size cap.
 */
namespace System.Common.Logging
{
    using System.Collections.Generic;
    using System.Common.Core;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Threading;

    public class Log : IDisposable
    {
        private readonly string _filename = string.Empty;
        private readonly long _maxLogFileSize = 1024 * 100;
        private Queue<string> _buffer = new Queue<string>();
        private Stopwatch _lastWrite = Stopwatch.StartNew();
        private readonly TimeSpan MinimumTimeBetweenWrites = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// long.MinValue fails the positive check below, so this overload keeps the default cap of
        /// 102,400.
        /// </summary>
        public Log(string filename, Dispatcher dispatcher) : this(filename, dispatcher, long.MinValue) {}

        public Log(string filename, Dispatcher dispatcher, long maxLogFileSize)
        {
            if (dispatcher == null)
                throw new ArgumentNullException("dispatcher");
            if (string.IsNullOrEmpty(filename))
                throw new ArgumentNullException("filename");

            if (!string.IsNullOrEmpty(Path.GetDirectoryName(filename)) && !Directory.Exists(Path.GetDirectoryName(filename)))
                Directory.CreateDirectory(Path.GetDirectoryName(filename));

            if (maxLogFileSize > 0)
                _maxLogFileSize = maxLogFileSize;

            _filename = filename;
            
            // The dispatcher calls TryFlush on every cycle; the registration holds a reference to
            // this log for as long as it stays in the dispatcher.
            dispatcher.AddCyclic(new Job(TryFlush));
        }
        
        public void Dispose() { }

        public void WriteLine(Exception ex)
        {
            WriteLineDirect(ex);
        }

        public void WriteLine(string line)
        {
            WriteLineDirect(line);
        }

        internal void WriteLineDirect(Exception ex)
        {
            if (ex != null)
            {
                var previous = Thread.CurrentThread.CurrentUICulture;
                // Switches to the invariant UI culture while formatting so framework text in
                // ToString is not localized, then restores the previous one.
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                WriteLineDirect(ex.ToString());
                Thread.CurrentThread.CurrentUICulture = previous;
            }
        }

        internal void WriteLineDirect(string newLine)
        {
            if (!string.IsNullOrEmpty(newLine))
                lock(_buffer)
                    _buffer.Enqueue(newLine);
        }
        
        internal void Flush()
        {
            try
            {
                string all = string.Empty;
                string current = string.Empty;
                while (current != null)
                {
                    // Each line is taken under the lock one at a time so writers wait only
                    // briefly; prepending puts the newest line first, e.g. queued A then B gives B
                    // above A, both stamped with the flush time.
                    lock (_buffer)
                    {
                        if (_buffer.Count > 0)
                            current = _buffer.Dequeue();
                        else
                            current = null;
                    }

                    if (current != null)
                        all = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff zzz   ", CultureInfo.InvariantCulture) + current + Environment.NewLine + all;
                }

                // Nothing buffered means no file access; the finally block still restarts the
                // write timer.
                if (string.IsNullOrEmpty(all)) return;

                using (var stream = new FileStream(_filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read))
                {
                    // When the file plus the new text would exceed the cap, the file is first cut
                    // to leave room, so older entries at the end are dropped. If the new text
                    // alone is longer than the cap, the file is emptied and the new text written
                    // whole.
                    if (stream.Length + all.Length > _maxLogFileSize)
                        stream.SetLength(Math.Max(0, _maxLogFileSize - all.Length));

                    stream.Seek(0, SeekOrigin.Begin);
                    var reader = new StreamReader(stream);
                    var content = reader.ReadToEnd();
                    // The new block goes before the existing text, and the whole file is rewritten
                    // from the start.
                    content = all + content;

                    stream.SetLength(0);
                    stream.Seek(0, SeekOrigin.Begin);

                    var writer = new StreamWriter(stream);
                    writer.Write(content);
                    writer.Flush();
                    writer.Close();
                    stream.Close();
                }
            }
            catch { }
            finally
            {
                // Restarted even when the write failed, so the next attempt still waits the full
                // interval.
                _lastWrite = Stopwatch.StartNew();
            }
        }

        private void TryFlush()
        {
            if (_lastWrite.Elapsed < MinimumTimeBetweenWrites) return;
            Flush();
        }
    }
}
