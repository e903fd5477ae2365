using System;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Management;
using System.IO;
using MxLanguage.Properties;

namespace MxPagefileManager
{
    /// <summary>
    /// Represent an <see cref="System.IO.DriveInfo"/> with an associated pagefile or not
    /// </summary>
    class PagefileInfo : IEquatable<PagefileInfo>
    {
        /// <summary>
        /// Enum that represent the rules if there (possible) is a pagefile on obsolete volume
        /// </summary>
        public enum ManualSelectionCase
        {
            /// <summary>
            /// CustomValue
            /// </summary>
            UserDefinedValue = 0,
            /// <summary>
            /// AutomaticValue
            /// </summary>
            SystemDefinedValue,
            /// <summary>
            /// NoPagefile
            /// </summary>
            NoPagefile
        }

        /// <summary>
        /// The delegate positiv return let PagefileInfo also execute on a drive without a pagefile
        /// </summary>
        public delegate bool AskForAllAutomaticSelectionDelegate();

        /// <summary>
        /// Data delegate-field
        /// </summary>
        private PagefileInfo.AskForAllAutomaticSelectionDelegate _delegateAction = null;

        /// <summary>
        /// Constructor use WMI to obtain existing pagefile info
        /// </summary>
        /// <param name="wmiObject">the found wmi object for a pagefile setting</param>
        /// <param name="action">the delegate that determines if there also should be checkt if there is a pagefile or should the process be canceld</param>
        public PagefileInfo(ManagementObject wmiObject, PagefileInfo.AskForAllAutomaticSelectionDelegate action)
        {
            // Both constructors require a delegate because the size string and the selection case
            // call it whenever no page file exists; a null here would fail later instead of at
            // construction.
            if (action == null)
                throw new ArgumentNullException();

            this._delegateAction = action;
            
            // The casts assume WMI returns UInt32 for both sizes; another boxed type makes the
            // unboxing throw InvalidCastException.
            InitialSize = (UInt32)wmiObject["InitialSize"];
            MaximumSize = (UInt32)wmiObject["MaximumSize"];
            HasPageFile = true;

            // parse the drive letter from the pagefile.sys wmi strings.
            // on simple complete drive partitions that should be the actual
            // drive letter. if a drive letter on a mount point is in use
            // this can't be a valid drive root, becouse it's not. its the path
            // to a mount point. all other parts of the software assume that the
            // returned string is the drive root: "X:\"
            DriveRoot = Path.GetPathRoot((string)wmiObject["Name"]).ToUpper();

            // DriveRoot must be a real drive root here, or DriveInfo throws; a mount point path
            // fails at this line.
            DriveInfo drive = new DriveInfo(DriveRoot);
            FreeSpace = (UInt64)drive.TotalFreeSpace;
            VolumeLabel = drive.VolumeLabel;
        }

        /// <summary>
        /// Constructor, does not use WMI. Select system state for pagefile only
        /// </summary>
        /// <param name="di">the found drive info</param>
        public PagefileInfo(DriveInfo di, PagefileInfo.AskForAllAutomaticSelectionDelegate action)
        {
            if (action == null)
                throw new ArgumentNullException();

            this._delegateAction = action;

            // Zero for both sizes is the same pair that means automatic, so HasPageFile is what
            // keeps this drive apart from an automatic one.
            InitialSize = 0;
            MaximumSize = 0;
            HasPageFile = false;
            // RootDirectory gives the form "X:\", matching the roots built from WMI names, so
            // Equals can compare the two kinds.
            DriveRoot = di.RootDirectory.ToString();
            FreeSpace = (UInt64)di.TotalFreeSpace;
            VolumeLabel = di.VolumeLabel;
        }

        /// <summary>
        /// Returns the sizesetting as a user readable string
        /// </summary>
        /// <returns></returns>
        public string GetPagefileSizeString()
        {
            string retString = "";

            // The delegate is only called when the drive has no page file; true makes a drive
            // without one read as automatic, because its sizes are zero.
            if (this.HasPageFile || this._delegateAction.Invoke())
            {
                // Zero initial and maximum size means the system manages the size.
                if (InitialSize == 0 && MaximumSize == 0)
                {
                    retString = Resources.StringAutomatic;
                }
                else
                    if (InitialSize < MaximumSize)
                    {
                        retString = string.Format("{0}{2} - {1}{2}",
                            InitialSize,
                            MaximumSize,
                            Resources.StringMegabyte);
                    }
                    else
                    {
                        retString = string.Format("{0}{1}",
                            InitialSize,
                            Resources.StringMegabyte);
                    }
            }
            else
                retString = MxLanguage.MxPagefileManager._noPagefileRadioButton_Text;

            return retString;
        }

        /// <summary>
        /// Returns free space as a user readable string
        /// </summary>
        /// <returns></returns>
        public string GetVolumeFreeSpaceString()
        {
            // Integer division truncates bytes to whole megabytes, e.g. 5,368,709,120 bytes gives
            // 5120.
            return string.Format("{0} {1}",
                FreeSpace / 1024 / 1024,
                Resources.StringMegabyte);
        }

        /// <summary>
        /// Returns the manuelle selection case flag that determine state of the pagefile on not shown volumes
        /// </summary>
        /// <returns></returns>
        public ManualSelectionCase GetManualSelectionCase()
        {
            // This must agree with GetPagefileSizeString, so the same delegate rule and zero test
            // decide the case.
            if (this.HasPageFile || this._delegateAction.Invoke())
            {
                if (this.InitialSize == 0 && this.MaximumSize == 0)
                    return ManualSelectionCase.SystemDefinedValue;
                else
                    return ManualSelectionCase.UserDefinedValue;
            }
            else
                return ManualSelectionCase.NoPagefile;
        }

        /// <summary>
        /// Current initial size for a existion pagefile
        /// </summary>
        public UInt32 InitialSize { get; set; }

        /// <summary>
        /// Current maximum size for a existion pagefile
        /// </summary>
        public UInt32 MaximumSize { get; set; }

        /// <summary>
        /// The drive Name
        /// </summary>
        public string DriveRoot { get; private set; }

        /// <summary>
        /// The volume name
        /// </summary>
        public string VolumeLabel { get; private set; }

        /// <summary>
        /// Total amount of free space on the drive in byte
        /// </summary>
        public UInt64 FreeSpace { get; private set; }

        /// <summary>
        /// Indicate if this <see cref="PagefileInfo.DriveRoot"/> has a existing pagefile
        /// </summary>
        public bool HasPageFile { get; set; }

        #region IEquatable<PagefileInfo> Members

        /// <summary>
        /// Check if the dive of two <see cref="PagefileInfo"/> are equal
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(PagefileInfo other)
        {
            // The comparison ignores case, so "c:\" and "C:\" count as the same drive.
            return other != null && DriveRoot.ToUpper() == other.DriveRoot.ToUpper();
        }

        #endregion
    }
}
