/*
 * Exposes a raw partition device as a seekable Stream on Windows and Unix, and picks the native
 * call path on each operation from the current platform. The constructor opens the device, then
 * locks and unmounts it, and the stream keeps it that way until Close reverses it: on Windows
 * Close unlocks and closes the handle, on Unix it closes the descriptor, refreshes the partition
 * table and mounts the volume again. Read and Write pass through one lazily allocated unmanaged
 * buffer of the internal buffer size. CopyFromNativeStream instead writes whole native chunks
 * straight to the device in a read-ahead pipeline. Static helpers run the mount and umount
 * commands so other code can reuse them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace MxDrivePackage
{
    internal class DiskStream : System.IO.Stream
    {
        /// <summary>
        /// One chunk made by the reader in CopyFromNativeStream: an unmanaged buffer, how many of
        /// its bytes are data, a distance the writer seeks forward after writing, and any exception
        /// the input reported for that chunk. The writer frees the buffer.
        /// </summary>
        class CopyBuffer
        {
            int _size;
            public int Size { get { return _size; } }

            IntPtr _nativeBuffer = IntPtr.Zero;
            public IntPtr NativeBuffer { get { return _nativeBuffer; } }

            long _offset;
            public long Offset { get { return _offset; } }

            Exception _exception;
            public Exception Exception { get { return _exception; } }

            public CopyBuffer(int size, IntPtr nativeBuffer, long offset, Exception exception)
            {
                this._size = size;
                this._nativeBuffer = nativeBuffer;
                this._offset = offset;
                this._exception = exception;
            }
        }

        /// <summary>
        /// Signatures used with BeginInvoke and EndInvoke, so that reading the input and writing
        /// the device each run off the copy loop's thread.
        /// </summary>
        private delegate CopyBuffer ReadHandler();
        private delegate long WriteHandler(CopyBuffer buffer);


        /// <summary>
        /// The value 0x80070000 is a base for HRESULTs.
        /// </summary>
        const uint HRESULT_Ok = 0x80070000u;

        /// <summary>
        /// FILE_GENERIC_READ access mask
        /// </summary>
        internal const SystemApiWrapper.NativeFileAccess FileGenericRead = (SystemApiWrapper.NativeFileAccess)0x120089;

        /// <summary>
        /// FILE_GENERIC_WRITE access mask
        /// </summary>
        internal const SystemApiWrapper.NativeFileAccess FileGenericWrite = (SystemApiWrapper.NativeFileAccess)0x120116;

        /// <summary>
        /// The access mask the handle was opened with; CanRead and CanWrite are derived from it,
        /// and Close uses CanWrite to decide on its extra step.
        /// </summary>
        private SystemApiWrapper.NativeFileAccess _desiredAccess;
        /// <summary>
        /// Windows handle or Unix file descriptor, depending on the platform; set back to zero once
        /// closed.
        /// </summary>
        private IntPtr _volumeHandle = IntPtr.Zero;
        /// <summary>
        /// Unmanaged buffer shared by Read and Write, allocated on first use with the internal
        /// buffer size and freed in Dispose.
        /// </summary>
        private IntPtr _readwriteBuffer = IntPtr.Zero;
        IPartition _volumeInformation;
        uint _clusterSize;
        /// <summary>
        /// The largest count that Read and Write accept; always a multiple of 512 and at least 512.
        /// </summary>
        int _internalBufferSize;

        public DiskStream(IPartition volumeInfo, SystemApiWrapper.NativeFileAccess desiredAccess, int maxInternalBufferSize)
        {
            if (volumeInfo == null) throw new ArgumentNullException("volumeInfo");

            this._volumeInformation = volumeInfo;
            this._desiredAccess = desiredAccess;

            try
            {
                try
                {
                    // Open failures are wrapped together with the partition's path, name and mount
                    // point, so the message shows which device could not be opened.
                    this._volumeHandle = openFile(volumeInfo.LinkDestination, desiredAccess);
                }
                catch (Exception exception)
                {
                    throw new DrivePackageException(DrivePackageStatus.VolumeAccessError, new Exception(String.Format("volumeInfo.LinkDestination={0}; volumeInfo.LinkName={1}; volumeInfo.MountPoint={2}", volumeInfo.LinkDestination, volumeInfo.LinkName, volumeInfo.MountPoint), exception));
                }

                // Lock comes before unmount. On Unix locking does nothing and unmounting runs
                // umount on the mount point, so the device is not mounted while the stream works
                // on it.
                this.LockVolume();
                this.UnmountVolume();

                // calculate the internal buffer size
                this._clusterSize = volumeInfo.BytesPerSector * volumeInfo.SectorsPerCluster;
                // The requested size is forced to a multiple of 512 and at least 512: 0 becomes
                // 512, 1000 becomes 512 and 4096 stays 4096.
                if (maxInternalBufferSize < 512)
                    maxInternalBufferSize = 512;
                else if (maxInternalBufferSize % 512 != 0)
                    maxInternalBufferSize = (maxInternalBufferSize / 512) * 512;

                this._internalBufferSize = maxInternalBufferSize;
            }
            catch (Exception ex)
            {
                // Any failure after the open still runs Close, so an opened handle gets released.
                // If Close also throws, both errors are raised together with the close error
                // first; otherwise the original error is rethrown.
                try
                {
                    this.Close();
                }
                catch (Exception closeEx)
                {
                    throw new ExceptionList(new[] { closeEx, ex });
                }
                throw;
            }
        }

        /// <summary>
        /// Bytes per sector times sectors per cluster, fixed in the constructor; for example 512 ×
        /// 8 = 4096.
        /// </summary>
        public int ClusterSize
        {
            get { return (int)_clusterSize; }
        }


        /// <summary>
        /// Reached through base.Close(), since Stream.Close calls Dispose(true). Only the shared
        /// unmanaged buffer is freed here; Close releases the device handle.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Marshal.FreeHGlobal(_readwriteBuffer);
            _readwriteBuffer = IntPtr.Zero;
            base.Dispose(disposing);
        }

        public override void Flush()
        {
            // do nothing
        }

        /// <summary>
        /// Everything here, including base.Close and so Dispose, runs only while the handle is
        /// still valid.
        /// </summary>
        public override void Close()
        {
            if (SystemApiWrapper.WindowsFunctions.IsValidHandle(_volumeHandle))
            {
                if (IsUnix == true)
                {
                    // The descriptor is closed first and the refresh and remount follow. A refresh
                    // failure is ignored, while a mount failure is thrown from MountVolumeLinux.
                    SystemApiWrapper.LinuxFunctions.close(_volumeHandle);
                    _volumeHandle = IntPtr.Zero;
                    //also refresh partition table (without that mounting fails)
                    try
                    {
                        using (var backupHandler = new MxDriveBackup())
                        {
                            backupHandler.RefreshPartitionTable(_volumeInformation.Harddisk, true, true, TimeSpan.FromSeconds(2));
                        }
                    }
                    catch (Exception)
                    {
                        //ignore all exceptions. We try to remount. And if that is not even possible we crash later
                    }
                    // Mounts again at the partition's MountPoint; nothing is mounted when that is
                    // empty.
                    MountVolumeLinux(this._volumeInformation);
                }
                else
                {
                    // On Windows the volume is unlocked before the handle is closed; the handle is
                    // closed even when unlocking fails.
                    try
                    {
                        this.UnlockVolumeWindows();
                    }
                    catch
                    {
                        SystemApiWrapper.WindowsFunctions.NtClose(_volumeHandle);
                        this._volumeHandle = IntPtr.Zero;
                        throw;
                    }


                    // A stream that can write sends one more control code to the device before the
                    // handle is closed.
                    if (this.CanWrite == true)
                    {
                        uint bytesWritten = 0;
                        SystemApiWrapper.WindowsFunctions.DeviceIoControl(_volumeHandle, 0x70140, IntPtr.Zero, 0, IntPtr.Zero, 0, ref bytesWritten, IntPtr.Zero);
                    }
                    SystemApiWrapper.WindowsFunctions.NtClose(_volumeHandle);
                }

                this._volumeHandle = IntPtr.Zero;


                base.Close();
            }
        }


        public override bool CanRead
        {
            // Only the exact read mask counts as readable. A combined mask does not.
            get { if (_desiredAccess == FileGenericRead) return true; else return false; }
        }


        public override bool CanWrite
        {
            // True when every bit of the requested mask lies inside the write mask.
            // FileGenericWrite alone gives true. FileGenericRead gives 0x120089 | 0x120116 =
            // 0x12019F, which differs from 0x120116, so it gives false.
            get { if ((_desiredAccess | FileGenericWrite) != FileGenericWrite) return false; else return true; }
        }


        public override bool CanSeek
        {
            get { return true; }
        }


        public override long Length
        {
            get { return _volumeInformation.PartitionLength; }
        }


        /// <summary>
        /// Both directions go through Seek, so reading Position does a zero-distance seek from the
        /// current position and returns where the device pointer is.
        /// </summary>
        public override long Position
        {
            get { return this.Seek(0, SeekOrigin.Current); }
            set { this.Seek(value, SeekOrigin.Begin); }
        }


        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// The count may not exceed the internal buffer size, because the data passes through the
        /// single native buffer before reaching the caller's array at offset.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (count > this._internalBufferSize) throw new ArgumentOutOfRangeException();

            if (this._readwriteBuffer == IntPtr.Zero)
                this._readwriteBuffer = Marshal.AllocHGlobal(this._internalBufferSize);

            var result = this.InternalRead(_readwriteBuffer, count);
            // All count bytes are copied back to the caller; the returned value is the number the
            // native read reported.
            Marshal.Copy(_readwriteBuffer, buffer, offset, count);
            return result;
        }


        /// <summary>
        /// The caller's bytes are copied into the native buffer first and then written with a
        /// single InternalWrite of count bytes.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            if (count > this._internalBufferSize) throw new ArgumentOutOfRangeException();

            if (this._readwriteBuffer == IntPtr.Zero)
                this._readwriteBuffer = Marshal.AllocHGlobal(this._internalBufferSize);

            Marshal.Copy(buffer, offset, _readwriteBuffer, count);
            this.InternalWrite(_readwriteBuffer, count);
        }


        /// <summary>
        /// Both branches return the new absolute position. A failure raises a seek error that
        /// carries the native error detail.
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin)
        {
            Int64 result = 0;

            if (IsUnix == true)
            {
                result = SystemApiWrapper.LinuxFunctions.lseek64(this._volumeHandle, offset, origin);
                if (result == -1)
                    throw new DrivePackageException(DrivePackageStatus.VolumeSeekError, new Exception(String.Format("lseek64({1}, {2}, {3}) lastError = {0}", Marshal.GetLastWin32Error(), _volumeHandle, offset, origin)));
            }
            else
            {
                var seekResult = SystemApiWrapper.WindowsFunctions.SetFilePointerEx(_volumeHandle, offset, ref result, (uint)origin); //Value of origin is the same as Win32-MoveMethod Constant
                if (seekResult == false)
                {
                    throw new DrivePackageException(DrivePackageStatus.VolumeSeekError, Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error()));
                }
            }
            return result;
        }


        /// <summary>
        /// Reads up to count bytes at the current device position into unmanaged memory and returns
        /// how many were read. A negative Unix result or a failed ReadFile throws; zero is returned
        /// as it is.
        /// </summary>
        internal int InternalRead(IntPtr externalBuffer, int count)
        {
            Int32 returnLength = 0;

            if (IsUnix == true)
            {
                returnLength = SystemApiWrapper.LinuxFunctions.read(_volumeHandle, externalBuffer, count);
                if (returnLength < 0)
                    throw new DrivePackageException(DrivePackageStatus.VolumeReadError, new Exception(String.Format("lastError={0}", Marshal.GetLastWin32Error())));
            }
            else
            {
                var readResult = SystemApiWrapper.WindowsFunctions.ReadFile(_volumeHandle, externalBuffer, count, ref returnLength, IntPtr.Zero);
                if (readResult == false)
                {
                    throw new DrivePackageException(DrivePackageStatus.VolumeReadError, Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error()));
                }
            }

            return returnLength;
        }


        /// <summary>
        /// Copies data from inputStream to the device at its current position, with length passed
        /// on to each read. A reader makes chunks of up to 2 MB and a writer consumes them. Each
        /// runs asynchronously, with at most one read and one write in flight and at most three
        /// chunks waiting in the queue, which limits the unmanaged memory held. Errors the input
        /// reports per chunk are collected into exceptions instead of being thrown. Device write
        /// errors come out of EndInvoke and end the copy.
        /// </summary>
        internal void CopyFromNativeStream(NativeStream inputStream, long length, Action<Double> percentageProgress, out List<Exception> exceptions)
        {
            int streamCopyBufferSize = 0x200000; // 2MB
            int queueLimit = 3;
            exceptions = null;

            var buffer = new Queue<CopyBuffer>();
            bool readCompleted = false;
            Exception lastSeekException = null;

            ReadHandler readHandler = () =>
            {
                long lengthReadFromStream = 0;
                IntPtr readData = IntPtr.Zero;
                Exception currentException = null;
                int bytesRead = inputStream.ReadIntoNativeBuffer(out readData, streamCopyBufferSize, length, out lengthReadFromStream, out currentException);
                // Input counts as finished only when a read returns neither data bytes nor a seek
                // distance. That last empty chunk is still queued and passed to the writer.
                readCompleted = (bytesRead == 0 && lengthReadFromStream == 0);
                // lengthReadFromStream is stored as the chunk's Offset, which the writer uses as a
                // distance to seek forward after writing the data.
                var result = new CopyBuffer(bytesRead, readData, lengthReadFromStream, currentException);
                return result;
            };

            WriteHandler writeHandler = item =>
            {
                if (item.NativeBuffer != System.IntPtr.Zero)
                {
                    if (item.Size > 0)
                    {
                        // A seek failure from an earlier chunk is kept and thrown here, at the
                        // next chunk that has data, so that data is not written at a wrong
                        // position.
                        if (lastSeekException != null) throw lastSeekException;
                        this.InternalWrite(item.NativeBuffer, item.Size);
                    }
                    Marshal.FreeHGlobal(item.NativeBuffer); //Der Speicher muss unbedingt wieder freigegeben werden da hier sehr viel gelesen wird.
                }
                // Seeking forward from the current position leaves that stretch of the device
                // untouched. For example, a chunk with 1 MB of data and Offset 3 MB writes 1 MB
                // and then moves the pointer another 3 MB.
                if (item.Offset > 0)
                {
                    try
                    {
                        this.Seek(item.Offset, SeekOrigin.Current);
                    }
                    catch (Exception ex)
                    {
                        lastSeekException = ex;
                    }
                }
                // Only the data size is returned, so progress counts written bytes and not the
                // distance skipped.
                return item.Size;
            };

            // Initial values for the cyclic read and write loop logic
            IAsyncResult readResult = null;
            IAsyncResult writeResult = null;

            ReadHandler asyncRead = null;
            WriteHandler asyncWrite = null;
            Int64 position = 0;
            // The loop keeps going until input is done, the queue is drained and the last write has
            // ended, so no read chunk is dropped.
            while (readCompleted == false || buffer.Count > 0 || writeResult != null)
            {
                // Blocks until the pending read or write finishes. When neither is pending, as on
                // the first pass, the loop goes straight on to start a read.
                var handles = new List<System.Threading.WaitHandle>();
                if (readResult != null)
                    handles.Add(readResult.AsyncWaitHandle);
                if (writeResult != null)
                    handles.Add(writeResult.AsyncWaitHandle);
                if (handles.Count > 0)
                    System.Threading.WaitHandle.WaitAny(handles.ToArray());

                // Finished chunks join the queue in read order. Since only one write runs at a
                // time, they reach the device in that same order.
                if (readResult != null && readResult.IsCompleted)
                {
                    var readBuffer = asyncRead.EndInvoke(readResult);
                    buffer.Enqueue(readBuffer);
                    readResult = null;
                    asyncRead = null;
                    if (readBuffer.Exception != null)
                    {
                        if (exceptions == null)
                            exceptions = new List<Exception>();
                        exceptions.Add(readBuffer.Exception);
                    }
                }
                // A new read starts only when input is not done, no read is running and fewer than
                // three chunks are waiting.
                if (readCompleted == false && readResult == null && buffer.Count < queueLimit)
                {
                    asyncRead = readHandler;
                    readResult = asyncRead.BeginInvoke(null, null);
                }

                if (writeResult != null && writeResult.IsCompleted)
                {
                    // position adds up the data bytes written, and progress is position divided by
                    // inputStream.Length times 100; for example, 4 MB written of 8 MB reports 50.
                    position += asyncWrite.EndInvoke(writeResult);
                    writeResult = null;
                    asyncWrite = null;

                    if (percentageProgress != null)
                        percentageProgress.Invoke((double)position / (double)inputStream.Length * 100);
                }
                if (writeResult == null && buffer.Count > 0)
                {
                    asyncWrite = writeHandler;
                    writeResult = asyncWrite.BeginInvoke(buffer.Dequeue(), null, null);
                }
            }

        }
        /// <summary>
        /// Windows only: sends a control code to the volume handle. NotImplemented and NotSupported
        /// statuses are accepted, and any other error status throws. On Unix it does nothing.
        /// </summary>
        private void LockVolume()
        {
            if (IsUnix == false)
            {
                var dummy = new SystemApiWrapper.NativeIoStatusBlock();
                var isOk = SystemApiWrapper.WindowsFunctions.NtDeviceIoControlFile(_volumeHandle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, out dummy, 0x00090018, IntPtr.Zero, 0, IntPtr.Zero, 0);
                if (SystemApiWrapper.NtStatus.IsError(isOk) && isOk != SystemApiWrapper.NtStatusEnum.NotImplemented && isOk != SystemApiWrapper.NtStatusEnum.NotSupported)
                    throw new DrivePackageException(DrivePackageStatus.VolumeAccessError, new Exception(String.Format("result={0}; LastError={1}", (int)isOk, Marshal.GetLastWin32Error()), Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error())));
            }
        }


        /// <summary>
        /// Used by Close on Windows. It sends a different control code and accepts NotImplemented
        /// and NotSupported in the same way; calling it on Unix throws.
        /// </summary>
        private void UnlockVolumeWindows()
        {
            if (IsUnix == true)
                throw new PlatformNotSupportedException();

            var dummy = new SystemApiWrapper.NativeIoStatusBlock();
            var isOk = SystemApiWrapper.WindowsFunctions.NtDeviceIoControlFile(_volumeHandle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, out dummy, 0x0009001c, IntPtr.Zero, 0, IntPtr.Zero, 0);
            if (SystemApiWrapper.NtStatus.IsError(isOk) && isOk != SystemApiWrapper.NtStatusEnum.NotImplemented && isOk != SystemApiWrapper.NtStatusEnum.NotSupported)
                throw new DrivePackageException(DrivePackageStatus.VolumeAccessError, new Exception(String.Format("result={0}; LastError={1}", (int)isOk, Marshal.GetLastWin32Error()), Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error())));
        }

        /// <summary>
        /// Wraps a value in double quotes and escapes inner quotes with a backslash for the command
        /// line: a"b becomes "a\"b", and null becomes "".
        /// </summary>
        internal static string QuoteArgument(string value)
        {
            return "\"" + (value ?? String.Empty).Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// Runs mount for the partition's device onto its MountPoint and waits for it to finish. An
        /// empty MountPoint means nothing is mounted. NTFS volumes get the ntfs-3g type with the
        /// noatime and force options, and a non-zero exit code throws.
        /// </summary>
        internal static void MountVolumeLinux(IPartition volume)
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix)
                throw new PlatformNotSupportedException();

            if (String.IsNullOrEmpty(volume.MountPoint) == false)
            {
                var fileName = "mount";
                String arguments = String.Empty;
                if (volume.FileSystem == FileSystemType.NTFS)
                    arguments = "-t ntfs-3g -o noatime -o force ";
                arguments = arguments + QuoteArgument(volume.LinkDestination) + " " + QuoteArgument(volume.MountPoint);

                using (var process = new System.Diagnostics.Process())
                {
                    process.StartInfo = new System.Diagnostics.ProcessStartInfo(fileName, arguments);
                    process.StartInfo.CreateNoWindow = true;
                    process.Start();
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                        throw new DrivePackageException(DrivePackageStatus.MountDriveCouldNotOpen, new Exception(String.Format("cmd: {0} {1} ExitCode: {2} LastError: {3}", process.StartInfo.FileName, process.StartInfo.Arguments, process.ExitCode, Marshal.GetLastWin32Error())));
                }
            }
        }
        /// <summary>
        /// Runs umount on the partition's MountPoint and waits. An empty MountPoint does nothing,
        /// and a non-zero exit code throws. Partition also calls this to unmount without a
        /// DiskStream.
        /// </summary>
        internal static void UnmountVolumeLinux(IPartition volume)
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix)
                throw new PlatformNotSupportedException();

            if (volume == null)
                throw new ArgumentNullException("volume");

            if (String.IsNullOrEmpty(volume.MountPoint) == false)
            {
                using (var process = new System.Diagnostics.Process())
                {
                    process.StartInfo = new System.Diagnostics.ProcessStartInfo("umount", QuoteArgument(volume.MountPoint));
                    process.StartInfo.CreateNoWindow = true;
                    process.Start();
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                        throw new DrivePackageException(DrivePackageStatus.UnMountError, new Exception(String.Format("cmd: {0} {1} ExitCode: {2} LastError: {3}", process.StartInfo.FileName, process.StartInfo.Arguments, process.ExitCode, Marshal.GetLastWin32Error())));
                }
            }
        }

        /// <summary>
        /// On Unix this unmounts through umount. On Windows it sends a third control code to the
        /// open handle, with the same status handling as LockVolume.
        /// </summary>
        private void UnmountVolume()
        {
            if (IsUnix == true)
            {
                UnmountVolumeLinux(_volumeInformation);
                return;
            }

            var dummy = new SystemApiWrapper.NativeIoStatusBlock();
            var isOk = SystemApiWrapper.WindowsFunctions.NtDeviceIoControlFile(_volumeHandle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, out dummy, 0x00090020, IntPtr.Zero, 0, IntPtr.Zero, 0);
            if (SystemApiWrapper.NtStatus.IsError(isOk) && isOk != SystemApiWrapper.NtStatusEnum.NotImplemented && isOk != SystemApiWrapper.NtStatusEnum.NotSupported)
                throw new DrivePackageException(DrivePackageStatus.VolumeAccessError, new Exception(String.Format("result={0}; LastError={1}", (int)isOk, Marshal.GetLastWin32Error()), Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error())));
        }


        /// <summary>
        /// On Unix the full read mask maps to flag 0 and the full write mask to flag 2. The write
        /// test comes second, so a mask holding both opens read-write, and a mask holding neither
        /// full set also gets 0.
        /// </summary>
        private IntPtr openFile(string fileName, SystemApiWrapper.NativeFileAccess desiredAccess)
        {
            if (IsUnix)
            {
                int accessFlags = 0;
                if ((desiredAccess & FileGenericRead) == FileGenericRead)
                    accessFlags = 0;//readOnly;
                if ((desiredAccess & FileGenericWrite) == FileGenericWrite)
                    accessFlags = 2;//readWrite;

                var linuxResult = SystemApiWrapper.LinuxFunctions.open64(fileName, accessFlags, 0);
                // A descriptor of zero counts as a failure, along with any negative value.
                if (linuxResult == IntPtr.Zero || linuxResult.ToInt32() < 0)
                {
                    int lastError = Marshal.GetLastWin32Error();
                    throw new DrivePackageException(DrivePackageStatus.VolumeAccessError, new Exception(String.Format("lastError={0}; fileName={1}", lastError, fileName)));
                }
                return linuxResult;
            }
            else
            {
                // Opens the existing device by its native path with no sharing, so no one else can
                // open it while the stream holds it. Synchronous I/O makes ReadFile, WriteFile and
                // SetFilePointerEx work on the handle's own position.
                var entry = new SystemApiWrapper.NativeObjectAttributes(fileName, SystemApiWrapper.NativeObjectFlags.KernelHandle | SystemApiWrapper.NativeObjectFlags.CaseInsensitive, IntPtr.Zero);
                var ioEntry = new SystemApiWrapper.NativeIoStatusBlock();
                long allocationSize = 0;
                IntPtr handle = IntPtr.Zero;
                IntPtr eaBuffer = IntPtr.Zero;
                int eaBufferSize = 0;
                var result = SystemApiWrapper.WindowsFunctions.NtCreateFile(out handle, //Filehandle
                                                                            desiredAccess, //DesiredAccess
                                                                            ref entry, //ObjectAttributes
                                                                            out ioEntry, //IoStatusBlock
                                                                            ref allocationSize, //AllocationSize
                                                                            SystemApiWrapper.NativeFileAttributes.Normal, //FileAttributes
                                                                            SystemApiWrapper.NativeFileShareMode.None, //ShareAccess
                                                                            SystemApiWrapper.NativeNtCreateFileDisposition.Open, //CreateDisposition
                                                                            SystemApiWrapper.NativeNtCreateOptions.SynchronousIoNonAlert | SystemApiWrapper.NativeNtCreateOptions.SequentialOnly | SystemApiWrapper.NativeNtCreateOptions.OpenReparsePoint, //CreateOptions
                                                                            eaBuffer, //EaBuffer
                                                                            eaBufferSize); //EaLength

                // The open fails if either an invalid handle or an error status comes back.
                if (!SystemApiWrapper.WindowsFunctions.IsValidHandle(handle) ||
                    SystemApiWrapper.NtStatus.IsError(result))
                    throw new DrivePackageException(DrivePackageStatus.VolumeAccessError, Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error()));

                return handle;
            }
        }


        /// <summary>
        /// Writes count bytes from unmanaged memory at the current position. On Unix anything short
        /// of count throws; on Windows only a failed WriteFile does.
        /// </summary>
        private void InternalWrite(IntPtr sourceBuffer, int count)
        {
            Int32 returnLength = 0;
            if (IsUnix == true)
            {
                returnLength = SystemApiWrapper.LinuxFunctions.write(_volumeHandle, sourceBuffer, count);
                if (returnLength != count)
                    throw new DrivePackageException(DrivePackageStatus.VolumeWriteError, new Exception(String.Format("lastError={0}", Marshal.GetLastWin32Error())));
            }
            else
            {
                var writeResult = SystemApiWrapper.WindowsFunctions.WriteFile(_volumeHandle, sourceBuffer, count, ref returnLength, IntPtr.Zero);
                if (writeResult == false)
                {
                    throw new DrivePackageException(DrivePackageStatus.VolumeWriteError, Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error()));
                }
            }
        }
        /// <summary>
        /// Evaluated on each use; every platform-dependent operation picks its Linux or Windows
        /// path from it.
        /// </summary>
        private bool IsUnix { get { return Environment.OSVersion.Platform == PlatformID.Unix; } }
    }
}
