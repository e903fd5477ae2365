/*
 * Reads a language entry from install.cfg two folders above the executable and makes it the
 * culture of the main thread, then runs MyAppRunner. If the file is missing or cannot be read, the
 * invariant culture is used.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MxContentMenuManager
{
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Fallback culture when there is no file, no language line, or reading fails.
            var culInfo = System.Globalization.CultureInfo.InvariantCulture;

            try {

                var InstallDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                InstallDir = Path.Combine(InstallDir, @"..\..\install.cfg");

                if (File.Exists(InstallDir)) {

                    var lines = File.ReadAllLines(InstallDir);

                    string language;
                    foreach (var s in lines) {

                        language = s.ToLower();

                        if (language.StartsWith("language=")) {

                            language = language.Replace("language=", string.Empty);
                            // Turns a code such as de_DE, already lower-cased to de_de, into
                            // de-de, the form CreateSpecificCulture accepts.
                            language = language.Replace("_", "-");

                            try {
                                culInfo = System.Globalization.CultureInfo.CreateSpecificCulture(language);
                                break;
                            }
                            catch {                                
                                // An unknown name containing jp, such as jp-jp, maps to Japanese.
                                // Any other bad name keeps the invariant culture, and only the
                                // first language line is ever tried.
                                if (language.Contains("jp")) {
                                    culInfo = System.Globalization.CultureInfo.CreateSpecificCulture("ja");
                                }
                                break;
                            }
                        }
                    }

                }

            }
            catch { }

            System.Threading.Thread.CurrentThread.CurrentCulture = culInfo;
            System.Threading.Thread.CurrentThread.CurrentUICulture = culInfo;


            using (var application = new MyAppRunner()) {
                application.Run();
            }

        }
    }
}
