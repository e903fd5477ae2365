using System.Drawing;
using System.Drawing.Imaging;

namespace Skinning
{
    /// <summary>
    /// The four state images of one skinned control, each cut from its source image by its
    /// location, and the inner pattern: Left, Top, Right and Bottom are the margins that are
    /// not stretched when the image is drawn.
    /// </summary>
    internal class ImageObject
    {
        private readonly Image _default;
        private readonly Image _disabled;
        private readonly Image _selected;
        private readonly Image _highlited;
        private readonly Rectangle _innerPattern;

        public ImageObject(Image defaultImage, Rectangle defaultLocation, Image disabledImage, Rectangle disabledLocation,
            Image selectedImage, Rectangle selectedLocation, Image highlitedImage, Rectangle highlitedLocation, Rectangle innerPattern)
        {
            _default = Cut(defaultImage, defaultLocation);
            _disabled = Cut(disabledImage, disabledLocation);
            _selected = Cut(selectedImage, selectedLocation);
            _highlited = Cut(highlitedImage, highlitedLocation);
            _innerPattern = innerPattern;
        }

        /// <summary>
        /// A location outside the image throws, so the control stays unskinned.
        /// </summary>
        private static Image Cut(Image image, Rectangle location)
        {
            return ((Bitmap)image).Clone(location, PixelFormat.Format32bppArgb);
        }

        public Rectangle InnerPattern
        {
            get { return _innerPattern; }
        }

        /// <summary>
        /// Normal gives the default image, MouseOver the highlited, MouseDown the selected and
        /// Disable the disabled one.
        /// </summary>
        public Image GetImage(State state)
        {
            switch (state)
            {
                case State.MouseOver:
                    return _highlited;
                case State.MouseDown:
                    return _selected;
                case State.Disable:
                    return _disabled;
                default:
                    return _default;
            }
        }
    }
}
