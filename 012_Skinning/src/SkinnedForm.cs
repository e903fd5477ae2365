using System.Windows.Forms;

namespace Skinning
{
    /// <summary>
    /// A form that draws its own skin; API resizes it by its FormBorderStyle.
    /// </summary>
    public class SkinnedForm : Form
    {
    }
}
