/*
 * Drives MainForm through its private controls to check how page file settings are read, shown,
 * edited and saved. A test seeds entries with Save and opens a form with Start. It then selects
 * the test drive's row with Select and changes radio buttons, up-downs or the automatic box, all
 * reached by reflection. Last, it clicks a button and checks Saved or the row's properties.
 * Dispose disposes every form the test opened and deletes the entry folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Windows.Forms;
using ExtendedControls.Tree;
using MxLanguage.Properties;
using Xunit;

namespace MxPagefileManager.Tests
{
    /// <summary>
    /// MainForm as MyAppRunner joins it (made with the GUI dispatcher, then shown), used through its
    /// controls; the WMI stand-in keeps its Win32_PageFileSetting entries in a folder of the test's own.
    /// </summary>
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// Reaches the form's private fields and the controls' protected handlers.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly string _store = Path.Combine(Path.GetTempPath(), "wmi-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The first ready fixed drive; Row, PagefileName and the seeded entries all refer to it.
        /// </summary>
        private readonly string _root = DriveInfo.GetDrives().First(d => d.IsReady && d.DriveType == DriveType.Fixed).RootDirectory.ToString();
        private readonly List<MainForm> _forms = new List<MainForm>();

        public MainFormTests()
        {
            // Set in the constructor, and xUnit makes a new instance per test, so each test gets a
            // fresh folder of entries.
            Environment.SetEnvironmentVariable("WMI_STUB_DIR", _store);
        }

        public void Dispose()
        {
            _forms.ForEach(f => f.Dispose());
            if (Directory.Exists(_store))
                Directory.Delete(_store, true);
        }

        private string PagefileName
        {
            get { return Path.Combine(_root, "pagefile.sys"); }
        }

        private MainForm Start()
        {
            MainForm form = new MainForm(new System.Common.Core.Dispatcher());
            _forms.Add(form);
            form.Show();
            // Handles the events queued by showing the form before the test reads it.
            Application.DoEvents();
            return form;
        }

        private static T Get<T>(MainForm form, string field)
        {
            return (T)typeof(MainForm).GetField(field, Any).GetValue(form);
        }

        private static object Prop(object o, string name)
        {
            return o.GetType().GetProperty(name, Any).GetValue(o, null);
        }

        /// <summary>The row (MyNode) of the test's drive.</summary>
        private object Row(MainForm form)
        {
            // Single fails if the tree has no row, or two rows, whose Root is the drive's root
            // string.
            return Get<TreeModel>(form, "_treeModel").Nodes.Cast<object>().Single(n => (string)Prop(n, "Root") == _root);
        }

        /// <summary>Clicks down the list until the row is selected.</summary>
        private static void Select(MainForm form, object row)
        {
            TreeViewAdv tree = Get<TreeViewAdv>(form, "treeViewAdv1");
            MethodInfo down = typeof(Control).GetMethod("OnMouseDown", Any);
            // Presses at x = 20 and steps y by half a row height from 1, so each row is hit at
            // least once; it stops when the row is selected or past the tree's height.
            for (int y = 1; y < tree.Height && (tree.SelectedNode == null || tree.SelectedNode.Tag != row); y += tree.RowHeight / 2)
                down.Invoke(tree, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 20, y, 0) });
            Assert.Same(row, tree.SelectedNode.Tag);
        }

        private static void Click(MainForm form, string button)
        {
            // Calls OnClick directly, which raises the button's Click handlers without a real
            // mouse press.
            typeof(Control).GetMethod("OnClick", Any).Invoke(Get<Button>(form, button), new object[] { EventArgs.Empty });
        }

        private void Save(uint initialSize, uint maximumSize)
        {
            ManagementObject mo = new ManagementClass("root\\cimv2", "Win32_PageFileSetting", null).CreateInstance();
            mo["Name"] = PagefileName;
            mo["InitialSize"] = initialSize;
            mo["MaximumSize"] = maximumSize;
            // Stored before Start, so the form made next reads it.
            mo.Put();
        }

        private static string[] Saved()
        {
            using (ManagementObjectCollection moc = new ManagementObjectSearcher("SELECT * FROM Win32_PageFileSetting").Get())
                return moc.Cast<ManagementObject>().Select(mo => mo["Name"] + " " + mo["InitialSize"] + " " + mo["MaximumSize"]).ToArray();
        }

        [Fact]
        public void SavedSettingIsReadBackIntoItsRowAndShownWhenSelected()
        {
            Save(16, 32);
            MainForm form = Start();
            object row = Row(form);

            Assert.False(Get<CheckBox>(form, "_allDrivesAutomaticCheckBox").Checked);
            Assert.Equal("16" + Resources.StringMegabyte + " - 32" + Resources.StringMegabyte, Prop(row, "SizeInfo"));
            // The size choices stay disabled until a row is selected.
            Assert.False(Get<RadioButton>(form, "_userDefinedSizeRadioButton").Enabled);

            Select(form, row);
            Assert.True(Get<RadioButton>(form, "_userDefinedSizeRadioButton").Checked);
            Assert.True(Get<NumericUpDown>(form, "_minSizeUpDown").Enabled);
            Assert.Equal(16m, Get<NumericUpDown>(form, "_minSizeUpDown").Value);
            Assert.Equal(32m, Get<NumericUpDown>(form, "_maxSizeUpDown").Value);
        }

        [Fact]
        public void UserDefinedSizeIsSavedAndReadByTheNextStart()
        {
            // An entry with zero sizes, so the form starts with the automatic box unticked and the
            // row can be edited.
            Save(0, 0);
            MainForm form = Start();
            Select(form, Row(form));
            Get<RadioButton>(form, "_userDefinedSizeRadioButton").Checked = true;
            // The maximum is set first, so the minimum of 100 stays below it and neither value
            // pushes the other.
            Get<NumericUpDown>(form, "_maxSizeUpDown").Value = 200;
            Get<NumericUpDown>(form, "_minSizeUpDown").Value = 100;
            Click(form, "_useTheseSettingsButton");

            Assert.Equal(new[] { PagefileName + " 100 200" }, Saved());
            // A second form reads the saved entry back into its row.
            Assert.Equal("100" + Resources.StringMegabyte + " - 200" + Resources.StringMegabyte, Prop(Row(Start()), "SizeInfo"));
        }

        [Fact]
        public void MaximumFollowsMinimumAndMinimumFollowsMaximum()
        {
            Save(0, 0);
            MainForm form = Start();
            Select(form, Row(form));
            Get<RadioButton>(form, "_userDefinedSizeRadioButton").Checked = true;
            NumericUpDown min = Get<NumericUpDown>(form, "_minSizeUpDown"), max = Get<NumericUpDown>(form, "_maxSizeUpDown");

            // 300 is above the maximum, which rises to it; 50 is then below the minimum, which
            // drops to it.
            min.Value = 300;
            Assert.Equal(300m, max.Value);
            max.Value = 50;
            Assert.Equal(50m, min.Value);
            // The row's PageFileInfo already holds both sizes before anything is applied.
            object info = Prop(Row(form), "PageFileInfo");
            Assert.Equal(50u, Prop(info, "InitialSize"));
            Assert.Equal(50u, Prop(info, "MaximumSize"));
        }

        [Fact]
        public void NoPagefileDeletesTheDrivesEntry()
        {
            Save(16, 32);
            MainForm form = Start();
            Select(form, Row(form));
            Get<RadioButton>(form, "_noPagefileRadioButton").Checked = true;
            Assert.Equal(MxLanguage.MxPagefileManager._noPagefileRadioButton_Text, Prop(Row(form), "SizeInfo"));
            Click(form, "_useTheseSettingsButton");

            Assert.Empty(Saved());
        }

        [Fact]
        public void AppliedSizesStayInTheirRowAndASecondApplyKeepsThem()
        {
            MainForm form = Start();
            // With no saved entries the box starts ticked, so it is cleared to reach the row.
            Get<CheckBox>(form, "_allDrivesAutomaticCheckBox").Checked = false;
            Select(form, Row(form));
            Get<RadioButton>(form, "_userDefinedSizeRadioButton").Checked = true;
            Get<NumericUpDown>(form, "_maxSizeUpDown").Value = 200;
            Get<NumericUpDown>(form, "_minSizeUpDown").Value = 100;
            Click(form, "_useTheseSettingsButton");

            Assert.Equal("100" + Resources.StringMegabyte + " - 200" + Resources.StringMegabyte, Prop(Row(form), "SizeInfo"));
            // Applying again with nothing changed still leaves exactly one entry with the same
            // sizes.
            Click(form, "_useTheseSettingsButton");
            Assert.Equal(new[] { PagefileName + " 100 200" }, Saved());
        }

        [Fact]
        public void SelectingADriveWithLessFreeSpaceThanTheSizesKeepsItsOwnSetting()
        {
            // A saved maximum above the free space puts the up-downs above it.
            Save(16, uint.MaxValue);
            MainForm form = Start();
            Select(form, Row(form));
            Get<RadioButton>(form, "_noPagefileRadioButton").Checked = true;
            Click(form, "_useTheseSettingsButton");
            // Selecting the row again must show its no-pagefile choice, not the saved sizes above
            // the free space.
            Select(form, Row(form));

            Assert.True(Get<RadioButton>(form, "_noPagefileRadioButton").Checked);
            Assert.Equal(MxLanguage.MxPagefileManager._noPagefileRadioButton_Text, Prop(Row(form), "SizeInfo"));
        }

        [Fact]
        public void AllDrivesAutomaticResetsTheRowsAndApplyLeavesNoEntries()
        {
            Save(16, 32);
            MainForm form = Start();
            Select(form, Row(form));
            Get<CheckBox>(form, "_allDrivesAutomaticCheckBox").Checked = true;

            // Ticking the box disables the tree and resets the row to automatic before any apply.
            Assert.False(Get<TreeViewAdv>(form, "treeViewAdv1").Enabled);
            Assert.Equal(Resources.StringAutomatic, Prop(Row(form), "SizeInfo"));
            Click(form, "_useTheseSettingsButton");

            // No entries, which a new start reads as all drives automatic.
            Assert.Empty(Saved());
            form = Start();
            Assert.True(Get<CheckBox>(form, "_allDrivesAutomaticCheckBox").Checked);
            Assert.False(Get<TreeViewAdv>(form, "treeViewAdv1").Enabled);
        }

        [Fact]
        public void WithoutEntriesAllDrivesAutomaticIsTickedAndApplySavesNone()
        {
            MainForm form = Start();

            Assert.True(Get<CheckBox>(form, "_allDrivesAutomaticCheckBox").Checked);
            Assert.Equal(Resources.StringAutomatic, Prop(Row(form), "SizeInfo"));
            Click(form, "_useTheseSettingsButton");

            Assert.Empty(Saved());
        }

        [Fact]
        public void CancelClosesTheWindow()
        {
            MainForm form = Start();
            bool closing = false;
            // FormClosing is raised as the window starts to close, so the flag shows that Cancel
            // closed it.
            form.FormClosing += (sender, e) => closing = true;
            Click(form, "_cancelButton");

            Assert.True(closing);
        }
    }
}
