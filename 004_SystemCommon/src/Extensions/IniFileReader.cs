/*
 * Reads INI-style text files line by line, optionally through a static cache that rereads a file
 * only when its last write time changes. Sections, KeysInSections and GetValue all scan the lines
 * from Lines. Each of them treats a line starting with '[' as a section header and splits other
 * lines at the first '=' into key and value.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace System.Common.Extensions
{
    public static class IniFileReader
    {
        public static IEnumerable<string> Sections(String inifile, Boolean useCache)
        {
            foreach (var line in Lines(inifile, useCache))
            {
                // No whitespace is trimmed, so an indented header is not treated as a section;
                // Trim removes every leading and trailing bracket, turning "[[a]]" into "a".
                if (line.StartsWith("["))
                {
                    yield return line.Trim('[', ']');
                }
            }
        }

        public static IEnumerable<string> KeysInSections(String inifile, String section, Boolean useCache)
        {
            String actualSection = null;
            foreach (var line in Lines(inifile, useCache))
            {
                if (line.StartsWith("["))
                {
                    actualSection = line.Trim('[', ']');
                }
                // Lines before the first header belong to a null section, so passing null as the
                // section lists them.
                if (actualSection == section)
                {
                    // Keys are returned as written, spaces included, so "port = 80" yields "port
                    // ".
                    var kvp = line.Split(new[] { '=' }, 2);
                    if (kvp != null && kvp.Length == 2)
                    {
                        yield return kvp[0];
                    }
                }
            }
        }

        /// <summary>
        /// Returns everything after the first '=' for the first matching key in the section, so
        /// "a=b=c" gives "b=c". Comparisons are exact and case-sensitive, and defaultValue is
        /// returned when the file or key is missing.
        /// </summary>
        public static String GetValue(String inifile, String section, String key, String defaultValue, Boolean useCache)
        {
            String actualSection = null;
            foreach (var line in Lines(inifile, useCache))
            {
                if (line.StartsWith("["))
                {
                    actualSection = line.Trim('[', ']');
                }
                else
                {
                    var kvp = line.Split(new[] { '=' }, 2);
                    if (kvp != null && kvp.Length == 2)
                    {
                        if (key == kvp[0])
                        {
                            if (section == actualSection)
                            {
                                return kvp[1];
                            }
                        }
                    }
                }
            }
            return defaultValue;
        }

        public static IEnumerable<string> Lines(String inifile, Boolean useCache)
        {
            // Because this is an iterator, the existence check and the reading happen when the
            // result is enumerated, not at the call; a missing file yields no lines.
            if (File.Exists(inifile))
            {
                String content = null;
                if (useCache)
                {
                    if (_cache.ContainsKey(inifile))
                    {
                        var fileContent = _cache[inifile];
                        var fileInfo = new FileInfo(inifile);
                        // Any difference in last write time, earlier or later, drops the entry so
                        // the file is read again below.
                        if (fileInfo.LastWriteTimeUtc != fileContent.LastWriteUtc)
                        {
                            _cache.Remove(inifile);
                        }
                    }
                    if (!_cache.ContainsKey(inifile))
                    {
                        _cache[inifile] = new FileContent(new FileInfo(inifile).LastWriteTimeUtc, ReadContent(inifile));
                    }
                    content = _cache[inifile].Content;
                }
                else
                {
                    content = ReadContent(inifile);
                }
                using (var stringReader = new StringReader(content))
                {
                    String line = null;
                    while ((line = stringReader.ReadLine()) != null)
                    {
                        yield return line;
                    }
                }
            }
        }

        private static String ReadContent(String inifile)
        {
            using (var fileStream = new FileStream(inifile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (var streamReader = new StreamReader(fileStream))
                {
                    return streamReader.ReadToEnd();
                }
            }
        }

        private class FileContent
        {
            private DateTime _lastWriteUtc;
            private String _content;
            public FileContent(DateTime lastWriteUtc, String content)
            {
                _lastWriteUtc = lastWriteUtc;
                _content = content;
            }
            public DateTime LastWriteUtc { get { return _lastWriteUtc; } }
            public String Content { get { return _content; } }
        }
        /// <summary>
        /// Keyed by the path string as passed, so two spellings of the same file are cached
        /// separately; the cache is shared by all callers.
        /// </summary>
        private static Dictionary<String, FileContent> _cache = new Dictionary<string, FileContent>();
    }
}
