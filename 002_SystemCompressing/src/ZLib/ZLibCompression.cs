namespace System.Compressing.ZLib {

    /// <summary>
    /// This enum is used to tell the ZLib whether it should compress or decompress input data.
    /// With the ZLibMode.Compress value, the ZLib produces compressed output from uncompressed input data.
    /// With the ZLibMode.Decompress value, the ZLib produces uncompressed output from compressed input data.
    /// </summary>
    public enum ZLibMode {
        /// <summary>
        /// Compress is 0, the default value of a ZLibMode field.
        /// </summary>
        Compress,
        Decompress
    }


    /// <summary>
    /// Negative values are error codes and non-negative values are normal progress, so callers can
    /// test for failure with a less-than-zero check. The explicit numbers must stay fixed if they
    /// are meant to match zlib's own return codes.
    /// </summary>
    public enum ZLibReturn {
        /// <summary>
        /// The ZLib compressor or decompressor reached a catastrophic failure or received an invalid input.        
        /// </summary>
        Z_BUF_ERROR = -5,
        /// <summary>
        /// The ZLib compressor or decompressor received invalid input data.
        /// </summary>
        Z_DATA_ERROR = -3,
        /// <summary>
        /// Reports a stream whose state does not permit the requested step.
        /// </summary>
        Z_STREAM_ERROR = -2,
        /// <summary>
        /// The ZLib compressor or decompressor received valid input data and successfully processed it.
        /// </summary>
        Z_OK = 0,
        /// <summary>
        /// There is no uncompressed data left for compression, or there is no compressed data left for decompression.
        /// </summary>
        Z_STREAM_END = 1,
        /// <summary>
        /// There is no pre-defined dictionary.
        /// </summary>
        Z_NEED_DICT = 2
    }


    /// <summary>
    /// Members take implicit values 0 to 4 in declaration order, so inserting or reordering one
    /// renumbers every later member.
    /// </summary>
    public enum FlushType {
        /// <summary>
        /// There is no flush operation, but there may bit junk data in the buffers.
        /// </summary>
        None,
        /// <summary>
        /// Flushes the output data into compressed or uncompressed data, preserving unfinished compression or decompression data.
        /// </summary>
        Partial,
        Sync,
        Full,
        /// <summary>
        /// The ZLib is notified that the last input data has been supplied.
        /// The ZLib reports whether the notification was successfully processed.
        /// </summary>
        Finish
    }
}
