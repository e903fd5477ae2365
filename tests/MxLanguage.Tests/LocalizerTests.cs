/*
 * Checks that Localizer.ApplyResources reaches nested controls, sets text on those named in the
 * given type's resources, and leaves others as they are.
 */
using System.Windows.Forms;
using Xunit;

namespace MxLanguage.Tests
{
    public class LocalizerTests
    {
        [Fact]
        public void ApplyResourcesSetsNestedControlsByNameAndLeavesOthers()
        {
            using (var form = new Form())
            {
                var layout = new TableLayoutPanel { Name = "_layout" };
                var first = new Label { Name = "_labelFirst", Text = "x" };
                var action = new Button { Name = "_skinSmallButtonAction", Text = "x" };
                var other = new Label { Name = "_list", Text = "unchanged" };
                var panel = new Panel { Name = "_panel" };
                panel.Controls.Add(action);
                layout.Controls.Add(first);
                layout.Controls.Add(panel);
                form.Controls.Add(layout);
                form.Controls.Add(other);

                // The label sits one level down in the layout and the button two levels down in a
                // panel; _list has no resource entry.
                Localizer.ApplyResources(form, typeof(MxLanguage.MxWinAssoc));

                Assert.StartsWith("1.) Wählen Sie", first.Text);
                Assert.Equal("Dateityp verknüpfen mit...", action.Text);
                Assert.Equal("unchanged", other.Text);
            }
        }
    }
}
