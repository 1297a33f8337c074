// Stand-in for the compressor contract of the outside HTTP compression package the SDK uses:
// a compressor names the content encoding it handles.
using System.Net;

namespace System.Net.Http.Extensions.Compression.Core.Interfaces
{
    public interface ICompressor
    {
        /// <summary>
        /// The content encoding this compressor handles, as HttpClientHandler names it.
        /// </summary>
        DecompressionMethods DecompressionMethod { get; }
    }
}
