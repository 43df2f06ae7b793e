/*
 * Contract for compressing a byte array and restoring it.
 */
namespace ZENMETRA.Common.Utils.Compressions
{
    internal interface INCompression
    {
        byte[] Compress(byte[] dataForCompress);
        byte[] Decompress(byte[] dataForDecompress);
    }
}
