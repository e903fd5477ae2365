/*
 * Splits a path once, at construction, into root, directory relative to that root, file name and
 * extension, then rebuilds strings from those parts. The static Change methods reparse a path,
 * recombine its parts with a new piece and parse the result again. The remaining helpers normalise
 * separators and list usable drive roots, which Splitpath consults to find a path's root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Common.Extensions
{
	public class Paths
	{
		private string _drive = string.Empty;
		private string _directory = string.Empty;
		private string _filename = string.Empty;
		private string _extension = string.Empty;

		public Paths(string path)
		{
			Splitpath(path, out _drive, out _directory, out _filename, out _extension);
		}

		// file path of resulting (!) path

		public string Root { get { return VerifyTrailingDirectorySeparator(_drive); } }
		/// <summary>
		/// For example, "C:\data\a.txt" gives Root "C:\" and relative directory "data\", so this
		/// yields "C:\data\".
		/// </summary>
		public string Directory { get { return VerifyTrailingDirectorySeparator(Path.Combine(Root, _directory)); } }
		public string DirectoryWithoutRoot { get { return VerifyTrailingDirectorySeparator(_directory); } }
		public string Filename { get { return _filename + _extension; } }
		public string FilenameWithoutExtension { get { return _filename; } }
		public string Extension { get { return _extension; } }

		public string FullFilename { get { return Directory + Filename; } }

		public override string ToString()
		{
			return FullFilename;
		}

		/// <summary>
		/// The root is concatenated directly, so it needs its trailing separator. For example,
		/// ("C:\data\a.txt", "D:\") gives "D:\data\a.txt".
		/// </summary>
		public static Paths ChangeRoot(string path, string root)
		{
			Paths paths = new Paths(path);
			return new Paths(root + paths.DirectoryWithoutRoot + paths.Filename);
		}

		public static Paths ChangeFilename(string path, string filename)
		{
			Paths paths = new Paths(path);
			return new Paths(paths.Directory + filename);
		}

		public static Paths ChangeFilenameWithoutExtension(string path, string filenameWithoutExtension)
		{
			Paths paths = new Paths(path);
			return new Paths(paths.Directory + filenameWithoutExtension + paths.Extension);
		}

		/// <summary>
		/// An argument without an extension is treated as a bare extension, so "txt" and "a.TXT"
		/// both become ".txt" and compare equal.
		/// </summary>
		public static bool IsSameExtension(string path1, string path2)
		{
			bool result = false;
			if (!string.IsNullOrEmpty(path1) && !string.IsNullOrEmpty(path2))
			{
				string fileextension1 = Path.GetExtension(path1);
				string fileextension2 = Path.GetExtension(path2);
				if (string.IsNullOrEmpty(fileextension1))
				{
					fileextension1 = "." + path1;
				}
				if (string.IsNullOrEmpty(fileextension2))
				{
					fileextension2 = "." + path2;
				}

				result = fileextension1.ToLower() == fileextension2.ToLower();
			}
			return result;
		}

		/// <summary>
		/// Lazily yields ready drives of the listed types. On Unix, Unknown types also pass, but
		/// the "/" root is excluded, so paths under "/" get the separator root in Splitpath.
		/// </summary>
		public static IEnumerable<DriveInfo> Drives
		{
			get
			{
				DriveInfo[] drives = DriveInfo.GetDrives();

				if (drives != null)
				{
					foreach (DriveInfo drive in drives)
					{
						if (drive != null)
						{
							bool isready = false;

							if (Environment.OSVersion.Platform != PlatformID.Unix)
							{
								isready = drive.IsReady && (
									drive.DriveType == DriveType.CDRom ||
									drive.DriveType == DriveType.Fixed ||
									drive.DriveType == DriveType.Network ||
									drive.DriveType == DriveType.Removable);
							}
							else
							{
								isready = drive.IsReady && (
									drive.DriveType == DriveType.CDRom ||
									drive.DriveType == DriveType.Fixed ||
									drive.DriveType == DriveType.Network ||
									drive.DriveType == DriveType.Removable ||
									drive.DriveType == DriveType.Unknown) &&
									drive.RootDirectory.ToString() != "/";
							}

							if (isready)
							{
								yield return drive;
							}
						}
					}
				}
			}
		}

		public static IEnumerable<string> Roots
		{
			// has trailing directory separator
			get
			{
				foreach (DriveInfo drive in Drives)
				{
					yield return VerifyTrailingDirectorySeparator(drive.RootDirectory.ToString());
				}
			}
		}

		/// <summary>
		/// Null or empty input is returned unchanged, and a separator is added only when missing.
		/// </summary>
		public static string VerifyTrailingDirectorySeparator(string path)
		{
			if (!string.IsNullOrEmpty(path))
			{
				if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
				{
					path += Path.DirectorySeparatorChar;
				}
			}
			return path;
		}

		public static string VerifyLeadingDirectorySeparator(string path)
		{
			if (!string.IsNullOrEmpty(path))
			{
				if (!path.StartsWith(Path.DirectorySeparatorChar.ToString()))
				{
					path = Path.DirectorySeparatorChar + path;
				}
			}
			return path;
		}

		public static string GetPathInWindowsStyle(string path)
		{
			if (!string.IsNullOrEmpty(path))
			{
				return path.Replace('/', '\\');
			}
			return path;
		}

		public static string GetPathInUnixStyle(string path)
		{
			if (!string.IsNullOrEmpty(path))
			{
				return path.Replace('\\', '/');
			}
			return path;
		}

		public static string GetPathInPlattformStyle(string path)
		{
			if (!string.IsNullOrEmpty(path))
			{
				// Both slash kinds become the platform separator.
				return path.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar);
			}
			return path;
		}

		private void Splitpath(string path, out string drive, out string directory, out string filenameWithoutExtension, out string extension)
		{
			if (string.IsNullOrEmpty(path))
			{
				// Null or empty paths throw, and so does the constructor.
				throw (new ArgumentException());
			}

			drive = string.Empty;
			directory = string.Empty;
			filenameWithoutExtension = string.Empty;
			extension = string.Empty;

			// get drive or directory root; with none, the directory starts at index 0
			int lastrootindex = -1;
			// A drive letter such as "C:" becomes "C:" plus the separator, and index 2 is treated
			// as the root's separator. For example, "C:\data\a.txt" has its last separator at 7,
			// so the directory is the 4 characters "data".
			if (path.Length > 1 && path[1] == ':')
			{
				drive = path.Substring(0, 2);
				drive = VerifyTrailingDirectorySeparator(drive);
				lastrootindex = 2;
			}
			else
			{
				// The last matching root wins; lastrootindex points at the root's trailing
				// separator. An absolute path under no listed root, e.g. under "/", keeps its
				// leading separator as its root.
				if (path[0] == '/' || path[0] == '\\')
				{
					drive = Path.DirectorySeparatorChar.ToString();
					lastrootindex = 0;
				}
				foreach (string root in Roots)
				{
					if (path.StartsWith(root))
					{
						drive = root;
						lastrootindex = root.Length - 1;
					}
				}
			}

			// get directory
			int lastdirseperatorindex = path.LastIndexOfAny(new char[] { '/', '\\' });
			// Both separator kinds count regardless of platform, and the index is -1 when none
			// exists.
			if (lastdirseperatorindex >= 0)
			{
				int dirlength = lastdirseperatorindex - lastrootindex - 1;
				// A count of 0 or less means the file sits directly in the root, as in "/a.txt"
				// (root index 0, last separator 0), so the directory stays empty.
				if (dirlength > 0)
				{
					directory = path.Substring(lastrootindex + 1, lastdirseperatorindex - lastrootindex - 1);
					directory = GetPathInPlattformStyle(directory);
					directory = VerifyTrailingDirectorySeparator(directory);
				}
			}

			// get filename and extension
			int lastfileextionseperatorindex = path.LastIndexOf('.', path.Length - 1, path.Length - lastdirseperatorindex - 1);
			// The backward search covers only the file-name part, so "C:\v1.2\readme" finds no dot
			// and has no extension.
			if (lastfileextionseperatorindex >= 0)
			{
				// A dot right after the separator, as in ".profile", makes the whole part the
				// name, with no extension.
				if (lastfileextionseperatorindex != (lastdirseperatorindex + 1))
				{
					filenameWithoutExtension = path.Substring(lastdirseperatorindex + 1, lastfileextionseperatorindex - lastdirseperatorindex - 1);
					extension = path.Substring(lastfileextionseperatorindex);
				}
				else
				{
					filenameWithoutExtension = path.Substring(lastdirseperatorindex + 1);
				}
			}
			else
			{
				filenameWithoutExtension = path.Substring(lastdirseperatorindex + 1);
			}
		}
	}
}
