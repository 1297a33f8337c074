// Stand-in for ClientCompressionHandler of the outside HTTP compression package the SDK uses:
// an HttpClientHandler that asks for and decompresses the encodings of the compressors it is given
// (gzip and deflate), handing the work on to HttpClientHandler's automatic decompression.
using System.Net;
using System.Net.Http.Extensions.Compression.Core.Interfaces;

namespace System.Net.Http.Extensions.Compression.Client
{
    public class ClientCompressionHandler : HttpClientHandler
    {
        public ClientCompressionHandler(params ICompressor[] compressors)
        {
            DecompressionMethods methods = DecompressionMethods.None;
            foreach (ICompressor compressor in compressors)
            {
                methods |= compressor.DecompressionMethod;
            }
            AutomaticDecompression = methods;
        }
    }
}
