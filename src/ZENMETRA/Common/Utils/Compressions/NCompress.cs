using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using ZENMETRA.Common.Types.Patterns;
using ZENMETRA.Common.Utils.Extensions;

namespace ZENMETRA.Common.Utils.Compressions
{
    /// <summary>
    /// Shared Compress and Decompress over stream type S. T is the singleton type handed out by
    /// NCompression.
    /// </summary>
    internal abstract class NCompressBase<T, S> : NSingleton<T>, INCompression
        where T : INCompression, new()
        where S : Stream
    {
        /// <summary>
        /// Implementations pass leaveOpen false, so disposing the returned stream also disposes
        /// memStream.
        /// </summary>
        protected abstract S CreateCompressionStream(MemoryStream memStream,CompressionMode mode);

        /// <summary>
        /// A null array makes the MemoryStream constructor throw ArgumentNullException.
        /// </summary>
        public byte[] Decompress( byte[] dataForDecompress )
        {
            // Docs says that we need to reset the position of the stream to prevent memory corruption.
            using( MemoryStream reader = new MemoryStream( dataForDecompress ) { Position = 0 } )
            {
                byte[] buffer = null;
                using( S uncompStream = this.CreateCompressionStream( reader, CompressionMode.Decompress ) )
                {
                    using( MemoryStream output = new MemoryStream() )
                    {
                        // Reads the decompressed bytes until the compressed data ends.
                        uncompStream.CopyTo( output );
                        buffer = output.ToArray();
                    }
                }
                return buffer;
            }
        }

        public byte[] Compress( byte[] dataForCompress )
        {
            // Docs says that we need to reset the position of the stream to prevent memory corruption.
            using( MemoryStream output = new MemoryStream() { Position = 0 } )
            {
                // The compression stream must be disposed before ToArray. Disposing writes the
                // final block, and ToArray still works on a disposed MemoryStream.
                using( S compStream = this.CreateCompressionStream( output, CompressionMode.Compress ) )
                {
                    // A null input throws NullReferenceException here.
                    compStream.Write( dataForCompress, 0, dataForCompress.Length );
                }
                return output.ToArray();
            }
        }
    }

    /// <summary>
    /// Entry points that return shared instances of each compressor.
    /// </summary>
    internal class NCompression
    {
        public static INCompression Deflate
        {
            get
            {
                return NSingleton<NDeflateCompress>.Instance();
            }
        }

        public static INCompression GZip
        {
            get
            {
                return NSingleton<NGZipCompress>.Instance();
            }
        }
    }

    internal class NDeflateCompress : NCompressBase<NDeflateCompress, DeflateStream>
    {
        protected override DeflateStream CreateCompressionStream( MemoryStream memStream, CompressionMode mode )
        {
            // Raw Deflate has no header or checksum. GZip adds both, so data compressed by one
            // cannot be read by the other.
            return new DeflateStream( memStream, mode, false );
        }
    }

    internal class NGZipCompress : NCompressBase<NGZipCompress, GZipStream>
    {
        protected override GZipStream CreateCompressionStream( MemoryStream memStream, CompressionMode mode )
        {
            return new GZipStream( memStream, mode, false );
        }
    }
}
