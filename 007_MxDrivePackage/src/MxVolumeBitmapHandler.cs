using System;

namespace MxDrivePackage
{
    /// <summary>
    /// A handler for per-cluster status information of a volume source, based on a NTFS-bitmap.
    /// </summary>
    internal class MxVolumeBitmapHandler
    {
        /// <summary>
        /// One bit per cluster, set when the cluster is occupied. Bit 0 of byte n is cluster n*8.
        /// </summary>
        private byte[] _bitmapRawData;
        /// <summary>
        /// The cluster size in bytes.
        /// </summary>
        private readonly int _clusterSize;
        /// <summary>
        /// The count of occupied cluster according to bitmap (a lot of 8 clusters).
        /// </summary>
        private long _occupiedClustersInBitmap = -1;

        /// <summary>
        /// Constructor with given bitmap as byte array.
        /// </summary>
        /// <param name="bitmapRawData">Raw bitmap data. May not be null.</param>
        /// <param name="clusterSize">Cluster size in bytes (must be a multiple of 512, may also be 0 in which case MxDrivePackage will fetch the correct value. Values from the volume are used in all cases.).</param>
        public MxVolumeBitmapHandler(byte[] bitmapRawData, int clusterSize)
        {
            if(bitmapRawData == null) throw new ArgumentNullException("bitmapRawData");
            // 0 passes the check. NativeStream divides by ClusterSize, so a handler given to it
            // needs a nonzero value.
            if(clusterSize > 0 && clusterSize%512 != 0) throw new ArgumentOutOfRangeException("clusterSize");

            _bitmapRawData = bitmapRawData;
            _clusterSize = clusterSize;
        }

        /// <summary>
        /// Returns true if a given cluster is free, false otherwise.
        /// </summary>
        /// <param name="clusterNumber">The cluster that should be checked.</param>
        public bool IsClusterFree(ulong clusterNumber)
        {
            ulong shortenedNumber = clusterNumber >> 3;  // divide by 8
            if((int) shortenedNumber > _bitmapRawData.Length)
            {
                throw new ArgumentException();
            }
            // Example: cluster 13 gives byte 1 and bit 13 - 8 = 5, so mask 0x20. The cluster is
            // free when that bit is clear.
            return 0 == (_bitmapRawData[shortenedNumber] & (1 << (byte) (clusterNumber - (shortenedNumber << 3))));  // shorten <<3 to *8
        }

        /// <summary>
        /// Returns the count of free clusters at a given start cluster.
        /// </summary>
        /// <param name="startCluster">The start cluster.</param>
        public ulong GetNumberOfCoherentFreeClusters(ulong startCluster)
        {
            ulong count = 0;
            // Example: a 4096-byte bitmap covers 32,768 clusters. Counting stops at the first
            // occupied cluster or at the bitmap end, and returns 0 if startCluster is occupied.
            ulong max = (ulong) _bitmapRawData.Length*8;
            for(; startCluster < max; startCluster++)
            {
                if(!IsClusterFree(startCluster))
                {
                    break;
                }
                count++;
            }

            return count;
        }

        /// <summary>
        /// Returns the count of occupied clusters at a given start cluster with a maximum count.
        /// </summary>
        /// <param name="startCluster">The start cluster.</param>
        /// <param name="maxClusters">Maximum count of clusters to return.</param>
        public ulong GetNumberOfCoherentOccupiedClusters(ulong startCluster, ulong maxClusters)
        {
            ulong count = 0;
            // Turns the count into an end cluster capped at the bitmap end. Example: start 100,
            // max 50, 16-byte bitmap (128 clusters) scans up to 128, so at most 28.
            maxClusters = Math.Min(maxClusters + startCluster, (ulong) _bitmapRawData.Length*8);
            for(; startCluster < maxClusters; startCluster++)
            {
                if(IsClusterFree(startCluster))
                {
                    break;
                }
                count++;
            }

            return count;
        }

        /// <summary>
        /// Returns the count of occupied clusters according to the volume's bitmap.
        /// </summary>
        public ulong GetNumberOfOccupiedClustersInBitmap()
        {
            // -1 means not yet counted. The full scan runs once and later calls return the cached
            // value.
            if(_occupiedClustersInBitmap == -1)
            {
                ulong count = 0;
                ulong max = (ulong) _bitmapRawData.Length*8;
                for(ulong i = 0; i < max; i++)
                {
                    if(!IsClusterFree(i))
                    {
                        count++;
                    }
                }
                _occupiedClustersInBitmap = (long) count;
            }
            return (ulong) _occupiedClustersInBitmap;
        }

        public int ClusterSize
        {
            get { return _clusterSize; }
        }
    }
}
