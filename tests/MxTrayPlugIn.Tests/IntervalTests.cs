/*
 * Checks that Interval clamps Actual into its range, raising ValueSet on every write but
 * ValueChanged only when the stored value changes.
 */
namespace MxTrayPlugIn.Tests
{
    using System;
    using Xunit;

    public class IntervalTests
    {
        [Fact]
        public void ClampsToRangeAndRaisesSetOnEveryWriteChangedOnlyOnChange()
        {
            var interval = new Interval(TimeSpan.Zero, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(10));
            Assert.Equal(TimeSpan.FromSeconds(1), interval.Default);
            int set = 0, changed = 0;
            interval.ValueSet += (s, e) => set++;
            interval.ValueChanged += (s, e) => changed++;

            interval.Actual = TimeSpan.FromSeconds(60);
            Assert.Equal(TimeSpan.FromSeconds(10), interval.Actual);
            // 10 s equals the clamped value, so this write counts as set but not changed.
            interval.Actual = TimeSpan.FromSeconds(10);
            Assert.Equal(2, set);
            Assert.Equal(1, changed);
        }
    }
}
