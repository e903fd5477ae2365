using ExtendedControls;
using System.Drawing;

namespace MxPagefileManager
{
    /// <summary>
    /// Presentationsklasse for visning af harddisk i listeview
    /// </summary>
    class MyNode : ExtendedControls.Tree.Node
    {
        private PagefileInfo _pagefileInfo;
        private Image _icon;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pagefileInfo">Pagefile information</param>
        public MyNode(PagefileInfo pagefileInfo)
        {
            // The node keeps a reference rather than a copy, so edits made through PageFileInfo
            // show up after RefreshNode.
            _pagefileInfo = pagefileInfo;

            // The icon is extracted once here and cached, so repaints of the list never query the
            // shell again.
            IconExtractor ix = new IconExtractor(_pagefileInfo.DriveRoot);
            _icon = ix.FileIcon;
        }

        
        /// <summary>
        /// Returns the drive's root like "C:\"
        /// </summary>
        public string Root
        {
            get { return _pagefileInfo.DriveRoot; }
        }
        
        /// <summary>
        /// Returns the drive's volume label
        /// </summary>
        public string VolumeLabel
        {
            get { return _pagefileInfo.VolumeLabel; }
        }

        /// <summary>
        /// Returns the pagefile size like '882 - 1000 mb'
        /// </summary>
        public string SizeInfo
        {
            // Computed on every read, so the text follows the current sizes of the underlying
            // PagefileInfo.
            get { return _pagefileInfo.GetPagefileSizeString(); }
        }

        /// <summary>
        /// Returns the drive's free space like '10.3 gb'
        /// </summary>
        public string FreeVolumeSpace
        {
            get { return _pagefileInfo.GetVolumeFreeSpaceString(); }
        }

        /// <summary>
        /// Returns the underlying PagefileInfo object
        /// </summary>
        public PagefileInfo PageFileInfo
        {
            get { return _pagefileInfo; }
        }

        /// <summary>
        /// Notify model about changed pagefile length
        /// </summary>
        public void RefreshNode()
        {
            // Make sure list is repainted
            this.NotifyModel();
        }


        /// <summary>
        /// Returns the cached icon taken from the drive root in the constructor.
        /// </summary>
        public System.Drawing.Image Icon
        {
            get { return _icon; }
        }

        /// <summary>
        /// A drive node never has children
        /// </summary>
        public override bool IsLeaf
        {
            get { return true; }
        }

    }
}
