using System;
using System.IO;
using System.Compressing.ZLib;
using System.Runtime.InteropServices;
using System.Threading;

namespace MxDrivePackage
{
    /// <summary>
    /// Provides a wrapper type to be able to easily use all 3 possible input stream objects
    /// (DiskStream, System.IO.Stream- and ZipStream-type) in the Image Writer by providing just one interface.
    /// </summary>
    internal class NativeStream
    {
        ///<summary>
        /// The underlying stream.
        ///</summary>
        private readonly Stream _stream;
        /// <summary>
        /// Set to the bitmap handler for the current volume to allow multiple buffer sizes on the stream.
        /// Null if not a volume or the source does not provide a bitmap.
        /// </summary>
        private readonly MxVolumeBitmapHandler _volumeBitmapHandler;
        /// <summary>
        /// The current cluster of the stream.
        /// </summary>
        private ulong _actCluster;

        /// <summary>
        /// Constructor for a System.IO.Stream object.
        /// </summary>
        /// <param name="stream">Input stream. May not be null.</param>
        public NativeStream(Stream stream)
        {
            if(stream == null) throw new ArgumentNullException("stream");
            _stream = stream;
        }

        /// <summary>
        /// Constructor for a DiskStream object.
        /// </summary>
        /// <param name="stream">Input stream. May not be null.</param>
        public NativeStream(DiskStream stream) : this((Stream) stream) {}

        /// <summary>
        /// Constructor for a ZipStream object.
        /// </summary>
        /// <param name="stream">Input stream. May not be null.</param>
        /// <param name="bitmapHandler">Bitmap indicating used space. May be null in case the input is not a volume.</param>
        public NativeStream(ZipStream stream, MxVolumeBitmapHandler bitmapHandler) : this((Stream) stream)
        {
            if(bitmapHandler != null)
            {
                // Rounds the ZipStream buffer down to whole clusters. Example: 10,485,760 / 12,288
                // = 853 clusters, so 10,481,664 bytes. ClusterSize must be nonzero here.
                int bufferTargetSize = 10*1024*1024;
                int numberOfClusters = bufferTargetSize/bitmapHandler.ClusterSize;
                stream.BufferSize = numberOfClusters*bitmapHandler.ClusterSize;
            }

            _volumeBitmapHandler = bitmapHandler;
        }

        /// <summary>
        /// Returns the underlying stream's length.
        /// In case of a ZipStream with a bitmap, the size of all occupied clusters is returned.
        /// </summary>
        public long Length
        {
            get
            {
                if(_stream is ZipStream && _volumeBitmapHandler != null)
                {
                    // Example: 1000 occupied clusters of 4096 bytes give 4,096,000. Free clusters
                    // are not counted, so this is not the volume size.
                    return (long) _volumeBitmapHandler.GetNumberOfOccupiedClustersInBitmap()*_volumeBitmapHandler.ClusterSize;
                }
                return _stream.Length;
            }
        }

        /// <summary>
        /// Reads a desired count of bytes from the underlying stream into a specified external native buffer.
        /// In case of a ZipStream (volume source), only used space is considered.
        /// </summary>
        /// <param name="externalBuffer">Receives a pointer to the read bytes. Call must be freed using Marshal.FreeHGlobal.</param>
        /// <param name="count">The desired count of bytes to be read.</param>
        /// <param name="maxLength">The maximum length of source (as disks can be greater as the maximum position)</param>
        /// <param name="outStreamOffset">Is set to the difference of position to the next used space. Always 0 if not a ZipStream (volume source).</param>
        /// <param name="streamBadException">Is set to an exception if the stream is erroneous (ZipStream).</param>
        /// <returns>Returns the count of actually read bytes.</returns>
        public int ReadIntoNativeBuffer(out IntPtr externalBuffer, int count, long maxLength, out long outStreamOffset, out Exception streamBadException)
        {
            int length = 0;
            outStreamOffset = 0;
            externalBuffer = IntPtr.Zero;
            streamBadException = null;

            // distinguish different stream types
            if(_stream is DiskStream)
            {
                DiskStream stream = (DiskStream) _stream;

                // maxLength set?
                if(maxLength != long.MaxValue)
                {
                    // long.MaxValue means no limit. Otherwise count is cut to the bytes left
                    // before maxLength, and at or past it to 0.
                    long maxRestLength = Math.Max(maxLength - stream.Position, 0);
                    if(maxRestLength < count)
                    {
                        count = (int) maxRestLength;
                    }
                }
                if(count == 0)
                {
                    // Nothing is allocated here, so externalBuffer stays IntPtr.Zero.
                    return 0;
                }
                externalBuffer = Marshal.AllocHGlobal(count);
                length = stream.InternalRead(externalBuffer, count);
            }
            else if(_stream is ZipStream && _volumeBitmapHandler != null)
            {
                ZipStream stream = (ZipStream) _stream;
                // count / ClusterSize rounds down. A count below one cluster gives a limit of 0,
                // so nothing is read this call.
                ulong gapOfOccupiedClusters = _volumeBitmapHandler.GetNumberOfCoherentOccupiedClusters(_actCluster, (ulong) (count/_volumeBitmapHandler.ClusterSize));
                if(gapOfOccupiedClusters > 0)
                {
                    // Example: a run of 3000 clusters of 4096 bytes (12,288,000) against a
                    // 10,485,760 BufferSize reads 10,485,760.
                    int newCount = (int) Math.Min((ulong) stream.BufferSize, gapOfOccupiedClusters*(ulong) _volumeBitmapHandler.ClusterSize);
                    var bytes = new byte[newCount];
                    // Priority is raised only around the read, and the finally block sets it to
                    // Normal whatever it was before.
                    Thread.CurrentThread.Priority = ThreadPriority.Highest;
                    try
                    {
                        length = stream.Read(bytes, 0, bytes.Length);
                    }
                    catch(ZLibWarningException ex)
                    {
                        // The bytes decoded before the warning are kept. The caller gets the
                        // warning through the out parameter instead of a throw.
                        streamBadException = ex;
                        length = (int) ex.BytesRead;
                    }
                    finally
                    {
                        Thread.CurrentThread.Priority = ThreadPriority.Normal;
                    }
                    // Sized to the bytes actually read, not to newCount.
                    externalBuffer = Marshal.AllocHGlobal(length);
                    Marshal.Copy(bytes, 0, externalBuffer, length);

                    _actCluster += gapOfOccupiedClusters;
                }
                else
                {
                    // The current cluster is free, so nothing is read and length stays 0. The
                    // skipped bytes are reported through outStreamOffset. Example: 256 free
                    // clusters of 4096 bytes give 1,048,576.
                    ulong gapOfFreeClusters = _volumeBitmapHandler.GetNumberOfCoherentFreeClusters(_actCluster);
                    _actCluster += gapOfFreeClusters;
                    outStreamOffset = (long) gapOfFreeClusters*_volumeBitmapHandler.ClusterSize;
                }
            }
            else
            {
                // Plain read, which may return fewer than count bytes.
                var bytes = new byte[count];
                length = _stream.Read(bytes, 0, count);
                externalBuffer = Marshal.AllocHGlobal(length);
                Marshal.Copy(bytes, 0, externalBuffer, length);
            }

            return length;
        }

        /// <summary>
        /// Managed-array counterpart of ReadIntoNativeBuffer, with no maxLength limit. A DiskStream
        /// takes the plain-read branch here.
        /// </summary>
        internal int ReadIntoBuffer(out Byte[] externalBuffer, int count, out long outStreamOffset, out Exception streamBadException)
        {
            int length = 0;
            outStreamOffset = 0;
            externalBuffer = null;
            streamBadException = null;

            // distinguish different stream types

            if(_stream is ZipStream && _volumeBitmapHandler != null)
            {
                ZipStream stream = (ZipStream)_stream;
                ulong gapOfOccupiedClusters = _volumeBitmapHandler.GetNumberOfCoherentOccupiedClusters(_actCluster, (ulong)(count / _volumeBitmapHandler.ClusterSize));
                if (gapOfOccupiedClusters > 0)
                {
                    int newCount = (int)Math.Min((ulong)stream.BufferSize, gapOfOccupiedClusters * (ulong)_volumeBitmapHandler.ClusterSize);
                    var bytes = new byte[newCount];
                    Thread.CurrentThread.Priority = ThreadPriority.Highest;
                    try
                    {
                        length = stream.Read(bytes, 0, bytes.Length);
                    }
                    catch (ZLibWarningException ex)
                    {
                        length = (int)ex.BytesRead;
                        // Wraps the warning with the stream position reached after the partial
                        // read.
                        streamBadException = new ZLibWarningException(stream.Position, ex);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        Thread.CurrentThread.Priority = ThreadPriority.Normal;
                    }
                    // The array can be longer than length when the read was short. Callers must
                    // use the returned length.
                    externalBuffer = bytes;

                    _actCluster += gapOfOccupiedClusters;
                }
                else
                {
                    ulong gapOfFreeClusters = _volumeBitmapHandler.GetNumberOfCoherentFreeClusters(_actCluster);
                    _actCluster += gapOfFreeClusters;
                    outStreamOffset = (long)gapOfFreeClusters * _volumeBitmapHandler.ClusterSize;
                }
            }
            else
            {
                var bytes = new byte[count];
                length = _stream.Read(bytes, 0, count);
                externalBuffer = bytes;
            }

            return length;
        }
    }
}
