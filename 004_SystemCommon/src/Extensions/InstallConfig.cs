/*
 * Looks up a key in an install.cfg found by walking upward from the calling assembly's folder. The
 * file text is cached per path in a static dictionary, and the first line starting with the key
 * supplies the value. Null is returned when no file is found, the read fails, or no line matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Reflection;

namespace System.Common.Extensions
{
	public static class InstallConfig
	{
		public static string GetValueFromKey(string key)
		{
			if (_contents == null)
			{
				_contents = new Dictionary<string, string>();
			}

			var path = FindInstallCfgRecursive(Assembly.GetCallingAssembly().Location);
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			if (!_contents.ContainsKey(path))
			{
				try
				{
					// Only successful reads are cached, so a failed read is retried next call,
					// while a cached file's later edits are not seen.
					var content = File.ReadAllText(path, Encoding.Default);
					_contents[path] = content;
				}
				catch
				{
					return null;
				}
			}

			var reader = new StringReader(_contents[path]);
			string v = null;
			var line = reader.ReadLine();
			while (line != null)
			{
				// Prefix match: "Port" also matches "PortRange=1". "Port=8080" yields "8080", but
				// "Port = 8080" yields " = 8080", because only leading '=' characters are trimmed.
				if (line.StartsWith(key))
				{
					v = line.Substring(key.Length);
					v = v.TrimStart('=');
					break;
				}
				line = reader.ReadLine();
			}
			return v;
		}

		/// <summary>
		/// Checks the file next to the path's directory, then recurses with that directory, so the
		/// search climbs toward the root and stops when GetDirectoryName yields null or empty.
		/// </summary>
		private static string FindInstallCfgRecursive(string path)
		{
			string dir = string.Empty;
			string fullfilepath = null;

			if (string.IsNullOrEmpty(path))
			{
				return null;
			}

			dir = Path.GetDirectoryName(path);
			if (string.IsNullOrEmpty(dir))
			{
				return null;
			}
			fullfilepath = Path.Combine(dir, INSTALLCFG);
			if (string.IsNullOrEmpty(fullfilepath))
			{
				return null;
			}

			if (File.Exists(fullfilepath))
			{
				return fullfilepath;
			}
			else
			{
				return FindInstallCfgRecursive(dir);
			}
		}
		
		private const string INSTALLCFG = "install.cfg";
		private static Dictionary<string, string> _contents = null;
	}
}
