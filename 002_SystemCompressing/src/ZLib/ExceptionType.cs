namespace System.Compressing.ZLib
{
    /// <summary>
    /// This enum describes exception types that can be thrown by the various parts the ZLibManagedProviders library.
    /// </summary>
    public enum ExceptionType
    {
        /// <summary>
        /// The current operation was not permitted on the current state.
        /// </summary>
        BadState,
        /// <summary>
        /// An error is encountered in the stream data.
        /// </summary>
        StreamError,
        /// <summary>
        /// An error is encountered in the inflate or decompression state.
        /// </summary>
        NoInflateState,
        /// <summary>
        /// An error is encountered in the deflate or compression state.
        /// </summary>
        NoDeflateState,
        /// <summary>
        /// Cannot read data from stream for decompression.
        /// </summary>
        CannotReadStream,
        /// <summary>
        /// Cannot write compressed data to a stream, after reading the stream.
        /// </summary>
        CannotWriteAfterRead,
        /// <summary>
        /// Cannot compress data to a stream, after reading from an input stream.
        /// </summary>
        CannotReadAfterWrite,
        /// <summary>
        /// The ZLibCodec class cannot allow the "internal" byte-array buffer to be set more than once.
        /// </summary>
        InternalBufferAlreadySet,
        /// <summary>
        /// Bad size for the ZLibCodec class's internal window buffer.
        /// </summary>
        BadWindowSize,
        /// <summary>
        /// When the ZLibCodec fails to initialize the required decompression data structures.
        /// </summary>
        InflateInitializeError,
        /// <summary>
        /// This exception is thrown only when there is some problem with the library.
        /// </summary>
        internalException
    }
}
