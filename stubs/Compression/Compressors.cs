// Stand-in for GZipCompressor and DeflateCompressor of the outside HTTP compression package the
// SDK uses: each names its content encoding; the decompressing is done by HttpClientHandler.
using System.Net;
using System.Net.Http.Extensions.Compression.Core.Interfaces;

namespace System.Net.Http.Extensions.Compression.Core.Compressors
{
    public class GZipCompressor : ICompressor
    {
        public DecompressionMethods DecompressionMethod => DecompressionMethods.GZip;
    }

    public class DeflateCompressor : ICompressor
    {
        public DecompressionMethods DecompressionMethod => DecompressionMethods.Deflate;
    }
}
