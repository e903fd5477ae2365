using System.Drawing;

namespace Skinning
{
    /// <summary>
    /// A region of the skin configuration by its edges. Public with public fields, because the
    /// configuration's DataSet reads columns of this type with the XmlSerializer.
    /// </summary>
    public struct Rect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public static readonly Rect Empty = new Rect();

        public Rectangle ToRectangle()
        {
            return Rectangle.FromLTRB(Left, Top, Right, Bottom);
        }

        public static bool operator ==(Rect a, Rect b)
        {
            return a.Left == b.Left && a.Top == b.Top && a.Right == b.Right && a.Bottom == b.Bottom;
        }

        public static bool operator !=(Rect a, Rect b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Rect && this == (Rect)obj;
        }

        public override int GetHashCode()
        {
            return ToRectangle().GetHashCode();
        }
    }
}
