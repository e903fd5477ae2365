/*
 * Runs the real MainForm against a registry the tests fill themselves, and reads the form's
 * private fields by reflection. The static constructor sets the environment once per test process.
 * That is why test parallelization is switched off for the whole assembly. Each test instance
 * wipes the class keys and seeds four entries. It then shows the form and pumps its dispatcher and
 * the Windows Forms message loop, so the list is filled before a test looks at it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Common.Core;
using ExtendedControls.Tree;
using Microsoft.Win32;
using MxWinAssoc;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MxWinAssoc.Tests
{
    /// <summary>
    /// Drives MainForm with its dispatcher as MyAppRunner joins them, over a Mono registry in a
    /// folder of the test's own, with stubs/rundll32 first on PATH.
    /// </summary>
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// Static, so every test instance shares this one folder as its registry root.
        /// </summary>
        private static readonly string Temp = Path.Combine(Path.GetTempPath(), "mxwa-" + Guid.NewGuid().ToString("N"));

        static MainFormTests()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Temp);
            // The stub folder is found by going five levels up from the folder of the test
            // assembly, then into stubs/rundll32.
            string stub = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(MainFormTests).Assembly.Location),
                "..", "..", "..", "..", "..", "stubs", "rundll32"));
            Environment.SetEnvironmentVariable("PATH", stub + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        private readonly Dispatcher _dispatcher = new Dispatcher();
        private readonly MainForm _form;

        public MainFormTests()
        {
            // Every class key is deleted first, so each test sees only the four seeded keys,
            // whatever an earlier test left behind.
            foreach (string name in Registry.ClassesRoot.GetSubKeyNames())
                Registry.ClassesRoot.DeleteSubKeyTree(name);
            Seed(".txt", "txtfile", "text/plain");
            // The open command of class txtfile; .xyz names a class that gets no key, and .abc
            // names no class at all, only a content type.
            Seed(@"txtfile\shell\open\command", "gedit %1", null);
            Seed(".xyz", "xyzfile", null);
            Seed(".abc", null, "application/x-abc");

            _form = new MainForm(_dispatcher);
            _form.Show();
            // The condition is never true, so this always runs the full 100 rounds.
            Pump(() => false);
        }

        public void Dispose()
        {
            _form.Dispose();
        }

        private static void Seed(string key, string value, string contentType)
        {
            using (RegistryKey k = Registry.ClassesRoot.CreateSubKey(key))
            {
                if (value != null) k.SetValue(string.Empty, value);
                if (contentType != null) k.SetValue("Content Type", contentType);
            }
        }

        /// <summary>
        /// Alternates one dispatcher cycle with one round of form messages, at most 100 times, and
        /// stops early once done returns true; it does not report whether done was reached.
        /// </summary>
        private void Pump(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
            {
                _dispatcher.Process();
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Reads a private instance field of the form; a wrong name makes GetField return null, and
        /// GetValue then throws.
        /// </summary>
        private T Field<T>(string name)
        {
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_form);
        }

        private static object Prop(object node, string name)
        {
            return node.GetType().GetProperty(name).GetValue(node, null);
        }

        private TreeViewAdv List { get { return Field<TreeViewAdv>("_list"); } }

        [Fact]
        public void ListShowsExtensionsThatNameAClassWithTypeAndOpenCommand()
        {
            string[] rows = List.Model.Nodes.Cast<object>()
                .Select(n => Prop(n, "Extension") + "|" + Prop(n, "ApplicationType") + "|" + Prop(n, "ApplicationTarget"))
                .OrderBy(s => s).ToArray();
            // The rows are sorted before comparing, so the list's own order is not checked. .abc
            // is left out because it names no class, and .xyz shows an empty type and command.
            Assert.Equal(new[] { ".txt|text/plain|gedit %1", ".xyz||" }, rows);
        }

        [Fact]
        public void ActionStartsOpenWithForTheSelectedExtension()
        {
            string report = Path.Combine(Temp, "rundll32.txt");
            Environment.SetEnvironmentVariable("RUNDLL32_REPORT", report);

            // A click down the list, as a user would, until the row of .txt is selected.
            MethodInfo mouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
            // Moves the click point down 4 pixels at a time, at x 20, until the selected node's
            // tag is the .txt row or y reaches 1000, so no row height is assumed.
            for (int y = 0; y < 1000 && (List.SelectedNode == null || (string)Prop(List.SelectedNode.Tag, "Extension") != ".txt"); y += 4)
                mouseDown.Invoke(List, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 20, y, 0) });

            // Calls the protected OnClick of the action button directly, in place of a real mouse
            // click.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Field<Button>("_skinSmallButtonAction"), new object[] { EventArgs.Empty });
            // Pumps dispatcher cycles and messages until the stub has written its report file, or
            // 100 rounds have passed.
            Pump(() => File.Exists(report));

            // The stub is expected to write its arguments to the file named by RUNDLL32_REPORT, so
            // a single line means a single launch for .txt.
            Assert.Equal(new[] { "shell32.dll,OpenAs_RunDLL .txt" }, File.ReadAllLines(report));
        }
    }
}
