/*
 * Runs one sequence of calls against Settings, recording both change events as it goes. Entries
 * are added under numeric ids, one is overwritten with SetValue, and values are read back by index
 * and as defaults. The test pins several behaviours: the value type fixed by the first Add,
 * out-of-range errors for unknown ids, re-adding an id to change its default, and enumeration in
 * ascending id order.
 */
namespace MxTrayPlugIn.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Xunit;

    public class SettingsTests
    {
        [Fact]
        public void SettingsKeepTypesRaiseEventsAndEnumerateAscending()
        {
            var settings = new Settings();
            var changed = new List<long>();
            var changedIds = new List<long>();
            settings.SettingChanged += (s, e) => changed.Add(e.Value);
            settings.SettingsChanged += id => changedIds.Add(id);
            settings.Add(2, "Optimize", true);
            settings.Add(1, "Threshold", 10.0);

            settings.SetValue(1, 25.0);
            Assert.Equal(25.0, settings[1]);
            Assert.Equal(10.0, settings.DefaultValue(1));
            // 25 is an int, not the double the entry was added with, so a write of another type is
            // refused.
            Assert.Throws<ArgumentException>(() => settings.SetValue(1, 25));
            Assert.Throws<ArgumentOutOfRangeException>(() => settings.SetValue(3, 1.0));
            Assert.Throws<ArgumentOutOfRangeException>(() => settings.NameOf(3));
            // Both Add calls and the one successful SetValue are expected to raise events, in that
            // order: ids 2, 1, 1; the failing calls raise none.
            Assert.Equal(new long[] { 2, 1, 1 }, changed);
            Assert.Equal(changed, changedIds);

            settings.Add(1, "Threshold", 50.0);
            Assert.Equal(50.0, settings.DefaultValue(1));
            Assert.Throws<ArgumentException>(() => settings.Add(2, "Optimize", "yes"));
            Assert.Equal(new long[] { 1, 2 }, settings.Select(kvp => kvp.Key).ToArray());
        }
    }
}
