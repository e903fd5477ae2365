/*
 * Picks the main thread's culture from a language line in an install.cfg two folders above the
 * executable, defaulting to the invariant culture, then runs MyAppRunner.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using System.Threading;

namespace MxWinAssoc
{
	/// <summary>
	/// Class with program entry point.
	/// </summary>
	internal static class Program
	{
		/// <summary>
		/// Program entry point.
		/// </summary>
		[STAThread]
		private static void Main()
		{
			CultureInfo culture = CultureInfo.InvariantCulture;

			// Any failure locating or reading the file leaves the invariant culture in place.
			try {
				string path = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
				path = Path.Combine(path, "..\\..\\install.cfg");

				if(File.Exists(path)) {
					string[] lines = File.ReadAllLines(path);

					foreach(string line in lines) {
						string lc = line.ToLower();

						if(lc.StartsWith("language=")) {
							// Key and value are both lowercased, so "Language=en_US" becomes
							// "en-us" after the underscore swap.
							string replacement = lc.Replace("language=", string.Empty);
							replacement = replacement.Replace("_", "-");

							try {
								culture = CultureInfo.CreateSpecificCulture(replacement);
								break;
							} catch {
								// If the value is not a valid culture name, only one containing
								// "jp" gets Japanese; either way the first language line ends the
								// search.
								if(replacement.Contains("jp")) {
									culture = CultureInfo.CreateSpecificCulture("ja");
								}
								break;
							}
						}
					}
				}
			} catch {}

			Thread.CurrentThread.CurrentCulture = culture;
			Thread.CurrentThread.CurrentUICulture = culture;

			using (MyAppRunner runner = new MyAppRunner()) {
				runner.Run();
			}
		}
	}
}
