/*
 * Tests helpers from the extensions and scripting namespaces: compiling and invoking a C# script
 * file, reading INI files, finding install.cfg, splitting and rebuilding paths, and reading an
 * assembly's Guid attribute. TempFile puts each fixture in its own new folder under the temp path,
 * so names never clash between tests. The assembly-level Guid attribute gives
 * AssemblyExtensionReadsGuid a known value to read back.
 */
using System.Runtime.InteropServices;

[assembly: Guid("6F1C2D7E-3B5A-4E8F-9A10-2B3C4D5E6F70")]

namespace System.Common.Tests
{
    using System.Common.Extensions;
    using System.Common.Scripting;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Xunit;

    public class ExtensionsTests
    {
        private static string TempFile(string name, string content)
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var file = Path.Combine(dir, name);
            File.WriteAllText(file, content);
            return file;
        }

        [Fact]
        public void ProducerCompilesAndInvokesScript()
        {
            // The comment on the script's first line carries directives: ref names an assembly to
            // reference, and invoke names the method that Compile returns through its out
            // parameter.
            var script = TempFile("script.cs",
                "// ref:System.dll invoke:Scripts.Answer.Get\n" +
                "namespace Scripts { public class Answer { public int Get(int a) { return a * 2; } } }\n");
            var producer = new Producer();
            string invoke;
            var assembly = producer.Compile(script, out invoke);
            Assert.Equal("Scripts.Answer.Get", invoke);
            // The full name runs Get(21) and yields 42, while a name without the namespace finds
            // nothing and yields null instead of throwing.
            Assert.Equal(42, producer.Invoke(assembly, invoke, new object[] { 21 }));
            Assert.Null(producer.Invoke(assembly, "Answer.Get", new object[] { 21 }));

            var broken = TempFile("broken.cs", "// invoke:A.B.C\nnamespace A { public class B { void C() { int x = } } }\n");
            // The syntax error is on the script's second line, and Compile reports it as a plain
            // Exception whose message contains that line number.
            Assert.Contains("line: 2", Assert.Throws<Exception>(() => producer.Compile(broken, out invoke)).Message);
        }

        [Fact]
        public void IniFileReaderReadsSectionsKeysAndValues()
        {
            // path=a=b checks that only the first '=' splits the key from the value.
            var ini = TempFile("test.ini", "[General]\nlanguage=de_DE\npath=a=b\n[Other]\nlanguage=en_US\n");
            Assert.Equal(new[] { "General", "Other" }, IniFileReader.Sections(ini, false).ToArray());
            Assert.Equal(new[] { "language", "path" }, IniFileReader.KeysInSections(ini, "General", true).ToArray());
            Assert.Equal("en_US", IniFileReader.GetValue(ini, "Other", "language", null, true));
            Assert.Equal("a=b", IniFileReader.GetValue(ini, "General", "path", null, false));
            // A key missing from its section returns the default that was passed in.
            Assert.Equal("none", IniFileReader.GetValue(ini, "Other", "path", "none", true));
            // A file that does not exist yields no lines instead of an exception.
            Assert.Empty(IniFileReader.Lines(ini + ".missing", true));
        }

        [Fact]
        public void InstallConfigIsFoundInParentFolder()
        {
            // Two GetDirectoryName calls give the folder above the one holding the test assembly,
            // which is where the lookup is expected to find install.cfg.
            var parent = Path.GetDirectoryName(Path.GetDirectoryName(typeof(ExtensionsTests).Assembly.Location));
            var cfg = Path.Combine(parent, "install.cfg");
            File.WriteAllText(cfg, "language=de_DE\nport=8080\n");
            try
            {
                Assert.Equal("de_DE", InstallConfig.GetValueFromKey("language"));
                Assert.Equal("8080", InstallConfig.GetValueFromKey("port"));
                Assert.Null(InstallConfig.GetValueFromKey("missing"));
            }
            finally
            {
                // Deleted in finally, so the file cannot affect later lookups.
                File.Delete(cfg);
            }
        }

        [Fact]
        public void PathsSplitAndChangePaths()
        {
            var s = Path.DirectorySeparatorChar;
            // Backslash paths are parsed on any platform, and results use the platform separator
            // s. Only the last dot splits off the extension, so report.final.txt gives .txt.
            var paths = new Paths(@"C:\data\sub\report.final.txt");
            Assert.Equal("C:" + s, paths.Root);
            Assert.Equal("C:" + s + "data" + s + "sub" + s, paths.Directory);
            Assert.Equal("report.final", paths.FilenameWithoutExtension);
            Assert.Equal(".txt", paths.Extension);
            Assert.Equal("C:" + s + "data" + s + "sub" + s + "new.log", Paths.ChangeFilename(@"C:\data\sub\report.txt", "new.log").FullFilename);
            Assert.Equal("D:" + s + "data" + s + "x.txt", Paths.ChangeRoot(@"C:\data\x.txt", @"D:\").FullFilename);
            // A name that starts with a dot is kept whole as the filename.
            Assert.Equal(".cfg", new Paths(@"C:\a\.cfg").Filename);
            // The extension comparison ignores case and accepts either a bare extension or a full
            // name.
            Assert.True(Paths.IsSameExtension("txt", "x.TXT"));
            Assert.False(Paths.IsSameExtension("a.txt", "b.doc"));
            Assert.Throws<ArgumentException>(() => new Paths(""));

            Assert.Equal("report.txt", new Paths("report.txt").FullFilename);
            Assert.Equal("data" + s + "sub" + s + "x.txt", new Paths(@"data\sub\x.txt").FullFilename);
            // A path that starts with / gets the separator alone as its root.
            var absolute = new Paths("/srv/data/x.txt");
            Assert.Equal(s.ToString(), absolute.Root);
            Assert.Equal(s + "srv" + s + "data" + s + "x.txt", absolute.FullFilename);
        }

        [Fact]
        public void AssemblyExtensionReadsGuid()
        {
            Assert.Equal(new Guid("6F1C2D7E-3B5A-4E8F-9A10-2B3C4D5E6F70"), AssemblyExtension.GetGuid(typeof(ExtensionsTests).Assembly));
            // The assembly holding Paths is expected to carry no Guid attribute, so Guid.Empty
            // comes back.
            Assert.Equal(Guid.Empty, AssemblyExtension.GetGuid(typeof(Paths).Assembly));
        }
    }
}
