/*
 * Tests a WinForms list of file extensions against the registry. A static constructor points
 * Mono's registry at a fresh temporary folder, and each test's constructor wipes
 * HKEY_CLASSES_ROOT, seeds four keys, shows MainForm and pumps its dispatcher. The tests reach the
 * form's private list and buttons through reflection, select rows with simulated mouse-downs and
 * press buttons by calling OnClick, then pump again before reading the registry and the list rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Common.Core;
using ExtendedControls.Tree;
using Microsoft.Win32;
using MxContentMenuManager;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MxContentMenuManager.Tests
{
    /// <summary>
    /// Drives MainForm with its dispatcher as MyAppRunner joins them, over a Mono registry in a
    /// folder of the test's own (MONO_REGISTRY_PATH is set before the first Registry use).
    /// </summary>
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// A static constructor runs before the first instance constructor, so the variable is set
        /// before the instance constructor's first Registry call; the GUID gives each test run a
        /// folder no other run shares.
        /// </summary>
        static MainFormTests()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH",
                Path.Combine(Path.GetTempPath(), "mxcmm-" + Guid.NewGuid().ToString("N")));
        }

        private readonly Dispatcher _dispatcher = new Dispatcher();
        private readonly MainForm _form;

        public MainFormTests()
        {
            // Every key is deleted so each test starts from the same seeded keys, whatever an
            // earlier test added or removed.
            foreach (string name in Registry.ClassesRoot.GetSubKeyNames())
                Registry.ClassesRoot.DeleteSubKeyTree(name);
            // .txt, with its ShellNew subkey, is the only seed expected as Enthalten; .abc lacks a
            // class name, .xyz lacks a content type, and txtfile gets no row in the expected
            // lists.
            Seed(".txt", "txtfile", "text/plain");
            Registry.ClassesRoot.CreateSubKey(@".txt\ShellNew").Close();
            Seed(".abc", null, "application/x-abc");
            Seed(".xyz", "xyzfile", null);
            Seed("txtfile", null, null);

            _form = new MainForm(_dispatcher);
            _form.Show();
            Pump();
        }

        public void Dispose()
        {
            _form.Dispose();
        }

        private static void Seed(string key, string classKey, string contentType)
        {
            using (RegistryKey k = Registry.ClassesRoot.CreateSubKey(key))
            {
                if (classKey != null) k.SetValue(string.Empty, classKey);
                if (contentType != null) k.SetValue("Content Type", contentType);
            }
        }

        private void Pump()
        {
            // A fixed 30 rounds rather than a wait on a condition; each round runs the dispatcher
            // once and then the WinForms message queue.
            for (int i = 0; i < 30; i++)
            {
                _dispatcher.Process();
                Application.DoEvents();
            }
        }

        private T Field<T>(string name)
        {
            // GetField returns null for an unknown name, so a renamed MainForm field shows up here
            // as a NullReferenceException.
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_form);
        }

        private static object Prop(object node, string name)
        {
            return node.GetType().GetProperty(name).GetValue(node, null);
        }

        private TreeViewAdv List { get { return Field<TreeViewAdv>("_list"); } }

        private string[] Rows()
        {
            // One sorted string per node, such as .xyz||Nicht enthalten where ApplicationType is
            // null or empty; sorting makes the expected arrays independent of the list's own
            // order.
            return List.Model.Nodes.Cast<object>()
                .Select(n => Prop(n, "Extension") + "|" + Prop(n, "ApplicationType") + "|" + Prop(n, "ContextMenuState"))
                .OrderBy(s => s).ToArray();
        }

        /// <summary>Clicks down the list, as a user would, until the row of the extension is selected.</summary>
        private void Select(string extension)
        {
            MethodInfo mouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
            // Steps down 4 pixels at a time at x = 20 up to y = 1000 and stops at the first row
            // whose Tag has the wanted Extension; throws if none matched.
            for (int y = 0; y < 1000; y += 4)
            {
                mouseDown.Invoke(List, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 20, y, 0) });
                if (List.SelectedNode != null && (string)Prop(List.SelectedNode.Tag, "Extension") == extension)
                    return;
            }
            throw new InvalidOperationException("no row " + extension);
        }

        private void Click(string button, bool pump = true)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Field<Button>(button), new object[] { EventArgs.Empty });
            // Passing false leaves the dispatcher unpumped, so a second click is handled while the
            // first click's work is still queued.
            if (pump)
                Pump();
        }

        [Fact]
        public void ListShowsOneRowPerExtensionWithItsState()
        {
            Assert.Equal(new[] { ".abc|application/x-abc|Nicht enthalten", ".txt|text/plain|Enthalten", ".xyz||Nicht enthalten" }, Rows());
        }

        [Fact]
        public void AddThenRemoveChangeTheRegistryAndTheRefreshedList()
        {
            Select(".abc");
            Assert.True(Field<Button>("_skinSmallButtonAdd").Enabled);
            Assert.False(Field<Button>("_skinSmallButtonRemove").Enabled);
            Click("_skinSmallButtonAdd");
            using (RegistryKey shellNew = Registry.ClassesRoot.OpenSubKey(@".abc\ShellNew"))
                Assert.Equal(string.Empty, shellNew.GetValue("FileName"));
            Assert.Contains(".abc|application/x-abc|Enthalten", Rows());
            Assert.Null(List.SelectedNode);
            Assert.False(Field<Button>("_skinSmallButtonAdd").Enabled);

            Select(".abc");
            Assert.False(Field<Button>("_skinSmallButtonAdd").Enabled);
            Assert.True(Field<Button>("_skinSmallButtonRemove").Enabled);
            Click("_skinSmallButtonRemove");
            // Remove deletes the whole ShellNew subkey, not just its value.
            Assert.Null(Registry.ClassesRoot.OpenSubKey(@".abc\ShellNew"));
            Assert.Contains(".abc|application/x-abc|Nicht enthalten", Rows());
        }

        [Fact]
        public void AClickWhileTheListIsFillingListsEachExtensionOnce()
        {
            Select(".abc");
            // A double click: the second pass starts before the first has stepped through the keys.
            Click("_skinSmallButtonAdd", false);
            Click("_skinSmallButtonAdd");
            // Three rows, one per extension: the overlapping passes do not add a row twice.
            Assert.Equal(new[] { ".abc|application/x-abc|Enthalten", ".txt|text/plain|Enthalten", ".xyz||Nicht enthalten" }, Rows());
        }

        [Fact]
        public void AnExtensionKeyThatIsGoneChangesNothing()
        {
            Select(".abc");
            // The key disappears after the row was selected; Add must not recreate it, and the row
            // keeps its former state, as it does for Remove on .txt below.
            Registry.ClassesRoot.DeleteSubKeyTree(".abc");
            Click("_skinSmallButtonAdd");
            Assert.Null(Registry.ClassesRoot.OpenSubKey(".abc"));
            Assert.Contains(".abc|application/x-abc|Nicht enthalten", Rows());

            Select(".txt");
            Registry.ClassesRoot.DeleteSubKeyTree(".txt");
            Click("_skinSmallButtonRemove");
            Assert.Null(Registry.ClassesRoot.OpenSubKey(".txt"));
            Assert.Contains(".txt|text/plain|Enthalten", Rows());
        }
    }
}
