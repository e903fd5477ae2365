using System.Windows.Forms;

namespace Skinning
{
    /// <summary>
    /// Skinned controls whose images SkinLoader loads under their type names.
    /// </summary>
    public class SkinLeftArrow : Button
    {
    }

    public class SkinRightArrow : Button
    {
    }

    public class SkinPanel : Panel
    {
    }

    public class SkinComboBox : ComboBox
    {
    }
}
