/*
 * Tests the skinning library in three parts: the loader, the frame form, and two controls that
 * draw themselves. SkinLoader.Instance loads the shipped skin XML. LoadSkin builds more loaders
 * over edited copies of that XML: it swaps the resource manager behind Skin.Properties.Resources
 * for one that returns the edited Skinning text, then puts the shipped one back. The row tests
 * check that a broken row costs exactly one control its image object, while XML that does not
 * parse costs all of them. The form tests cover framing, closing from either side and sub-window
 * layout. Pixel checks cover the lights and the track bar.
 */
namespace Skinning.Tests
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Resources;
    using System.Windows.Forms;
    using Xunit;

    public class SkinningTests
    {
        /// <summary>
        /// Every key the shipped skin is expected to supply an image object for; the row tests
        /// count how many of these come back null.
        /// </summary>
        static readonly string[] Keys = { "SkinButton", "SkinCheckBox", "SkinAbort", "SkinLeftArrow", "SkinRightArrow", "SkinTitlebar",
            "SkinPanel", "SkinComboBox", "SkinLights", "Information", "Warning", "Error", "Question", "Ok", "SkinTitlebarBrand",
            "SkinTextBoxBackground", "SkinInfoButton", "SkinTrackBar" };

        [Fact]
        public void ShippedSkinGivesEveryControlAnImageObject()
        {
            Assert.DoesNotContain(Keys, k => SkinLoader.Instance.GetImageObject(k) == null);
            // An unknown key yields null instead of throwing.
            Assert.Null(SkinLoader.Instance.GetImageObject("Unknown"));
        }

        /// <summary>A rule of the skin's rows broken in the SkinButton row (the first one).</summary>
        [Theory]
        [InlineData("<defaultImage>Button_default.png</defaultImage>", "")]
        [InlineData("<defaultImage>Button_default.png</defaultImage>", "<defaultImage>NoSuchImage.png</defaultImage>")]
        [InlineData("<Right>32</Right><Bottom>24</Bottom></defaultLocation>", "<Right>0</Right><Bottom>0</Bottom></defaultLocation>")]
        [InlineData("<Right>32</Right><Bottom>24</Bottom></defaultLocation>", "<Right>320</Right><Bottom>24</Bottom></defaultLocation>")]
        [InlineData("<innerPattern><Left>4</Left><Top>4</Top><Right>4</Right><Bottom>4</Bottom></innerPattern>", "")]
        public void BrokenRowLeavesOnlyItsControlUnskinned(string text, string replacement)
        {
            // Evaluates Instance before LoadSkin swaps the resources, so the shared loader is
            // built from the shipped XML and not from an edited copy.
            Assert.NotNull(SkinLoader.Instance);
            string xml = Skin.Properties.Resources.Skinning;
            int at = xml.IndexOf(text, StringComparison.Ordinal);
            // The text must be found, and the first match lies in the SkinButton row.
            Assert.True(at > 0);
            // Splices the replacement in place of that first match. The cases are: no default
            // image, a missing image file, a zero size, a width of 320, and no inner pattern.
            SkinLoader loader = LoadSkin(xml.Substring(0, at) + replacement + xml.Substring(at + text.Length));
            Assert.Null(loader.GetImageObject("SkinButton"));
            // SkinButton must be the only key that fails, so the rows after the broken one still
            // load.
            Assert.Single(Keys, k => loader.GetImageObject(k) == null);
        }

        [Fact]
        public void MalformedSkinLeavesEveryControlUnskinned()
        {
            Assert.NotNull(SkinLoader.Instance);
            SkinLoader loader = LoadSkin("<broken");
            // XML that does not parse leaves every key without an image object.
            Assert.DoesNotContain(Keys, k => loader.GetImageObject(k) != null);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ApplySkinFramesTheFormAndClosesWithIt(bool closeFrame)
        {
            using (Form client = new Form { Text = "Client", ClientSize = new Size(200, 100) })
            {
                bool clientClosed = false;
                client.FormClosed += (s, e) => clientClosed = true;
                // ApplySkin places the client inside a new SkinForm as a child that is not top
                // level, and the frame takes the client's title.
                SkinForm frame = SkinForm.ApplySkin(client);
                Assert.False(client.TopLevel);
                Assert.Same(frame, client.Parent.FindForm());
                Assert.Equal("Client", frame.Text);
                // The expected frame height adds 3, 23 and 3 pixels to the client's 100, which
                // makes 129.
                Assert.Equal(100 + 3 + 23 + 3, frame.Height);
                frame.Show();
                Application.DoEvents();
                // Either path must close both forms. The frame's close button leaves DialogResult
                // None, while a client closed with OK hands that result to the frame.
                if (closeFrame)
                {
                    ((Button)frame.Controls.Find("_skinCloseButton", true).Single()).PerformClick();
                }
                else
                {
                    client.DialogResult = DialogResult.OK;
                    client.Close();
                }
                Application.DoEvents();
                Assert.True(clientClosed);
                Assert.False(frame.Visible);
                Assert.Equal(closeFrame ? DialogResult.None : DialogResult.OK, frame.DialogResult);
            }
        }

        [Fact]
        public void SubWindowKeepsTheBodyAndTheRightAndBottomEdges()
        {
            using (Form client = new Form { ClientSize = new Size(200, 100) })
            using (SkinForm frame = SkinForm.ApplySkin(client))
            {
                frame.IsSubWindow = true;
                frame.Show();
                Application.DoEvents();
                // As a sub-window, the client is 3 pixels smaller than the frame's client area in
                // each dimension.
                Assert.Equal(new Size(frame.ClientSize.Width - 3, frame.ClientSize.Height - 3), client.Size);
            }
        }

        [Fact]
        public void LightsShowTheCountWhenRed()
        {
            using (SkinLights lights = new SkinLights { Level = SkinLights.Levels.Red, Count = 8 })
            using (Bitmap bitmap = new Bitmap(lights.Width, lights.Height))
            {
                // The lights are expected to keep a size of 20 by 16 pixels.
                Assert.Equal(new Size(20, 16), lights.Size);
                lights.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
                // Scans every pixel in row order: index i maps to x = i % width and y = i / width.
                // Any pixel with all channels above 220 counts as the drawn count.
                bool light = Enumerable.Range(0, bitmap.Width * bitmap.Height).Select(i => bitmap.GetPixel(i % bitmap.Width, i / bitmap.Width))
                    .Any(c => c.R > 220 && c.G > 220 && c.B > 220);
                Assert.True(light);
            }
        }

        [Fact]
        public void TrackBarMarkerCountsFromMinimum()
        {
            using (SkinTrackBar bar = new SkinTrackBar { Minimum = 10, Maximum = 19, Value = 15, Width = 200 })
            using (Bitmap bitmap = new Bitmap(bar.Width, bar.Height))
            {
                bar.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
                // Collects the x positions on pixel row 5 whose colour is exactly Color.Blue.
                int[] blue = Enumerable.Range(0, bitmap.Width).Where(x => bitmap.GetPixel(x, 5).ToArgb() == Color.Blue.ToArgb()).ToArray();
                // For Value 15 in the range 10 to 19 on a 200-pixel bar, the marker is expected to
                // run from x 90 to x 109.
                Assert.Equal(new[] { 90, 109 }, new[] { blue.First(), blue.Last() });
            }
        }

        /// <summary>Builds a SkinLoader, whose constructor is private, over the given skin configuration.</summary>
        static SkinLoader LoadSkin(string xml)
        {
            // resourceMan is the cached manager field of the generated Resources class; replacing
            // it makes Resources.Skinning read through Configuration.
            FieldInfo field = typeof(Skin.Properties.Resources).GetField("resourceMan", BindingFlags.NonPublic | BindingFlags.Static);
            // Reading ResourceManager first makes sure the shipped manager exists, so it can be
            // put back.
            ResourceManager shipped = Skin.Properties.Resources.ResourceManager;
            field.SetValue(null, new Configuration(shipped, xml));
            try
            {
                // Passing true lets Activator call the non-public constructor.
                return (SkinLoader)Activator.CreateInstance(typeof(SkinLoader), true);
            }
            finally
            {
                // Put back in finally, so a constructor that throws still leaves the shipped
                // resources in place for later tests.
                field.SetValue(null, shipped);
            }
        }

        /// <summary>
        /// Answers the Skinning string with the given XML and passes every other string, and every
        /// object such as an image, on to the shipped manager.
        /// </summary>
        class Configuration : ResourceManager
        {
            readonly ResourceManager _shipped;
            readonly string _xml;

            public Configuration(ResourceManager shipped, string xml)
            {
                _shipped = shipped;
                _xml = xml;
            }

            public override string GetString(string name, CultureInfo culture)
            {
                return name == "Skinning" ? _xml : _shipped.GetString(name, culture);
            }

            public override object GetObject(string name, CultureInfo culture)
            {
                return _shipped.GetObject(name, culture);
            }
        }
    }
}
