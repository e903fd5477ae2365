/*
 * An exception that carries a DrivePackageStatus and builds its message from that status instead
 * of from text passed in, so each throw site supplies only a status and an optional inner
 * exception.
 */
using System;
using MxDrivePackage.Properties;

namespace MxDrivePackage
{
    public class DrivePackageException : Exception
    {
        private DrivePackageStatus _exceptionCause;
        public DrivePackageException(DrivePackageStatus status, Exception innerException)
            :base(String.Empty, innerException)
        {
            _exceptionCause = status;
        }

        public DrivePackageException(DrivePackageStatus status)
            : this(status, null)
        {
        }

        public DrivePackageStatus ExceptionCause
        { get { return _exceptionCause; } }

        public override string Message
        {
            get
            {
                return this.GetMessage(_exceptionCause);
            }
        }

        /// <summary>
        /// FileReadError and ReadImageHeaderError use resource text. Any other status shows its
        /// enum name, for example VolumeSeekError.
        /// </summary>
        private string GetMessage(DrivePackageStatus status)
        {
            string message = String.Empty;
            switch (status)
            {
                case DrivePackageStatus.FileReadError:
                    message = Resources.FileReadError;
                    break;
                case DrivePackageStatus.ReadImageHeaderError:
                    message = Resources.ReadImageHeaderError;
                    break;
                default:
                    message = status.ToString();
                    break;
            }
            return message;
        }
    }
}
