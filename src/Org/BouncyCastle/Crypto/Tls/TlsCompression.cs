using System.IO;

namespace Org.BouncyCastle.Crypto.Tls
{
	/// <summary>An implementation of a TLS 1.0 compression algorithm.</summary>
	public interface TlsCompression
	{
		/// <summary>Returns a new output stream which will compress all data before writing through to the given stream.</summary>
		/// <param name="output">The output stream to write the compressed data to.</param>
		/// <returns>A new stream which will compress output data.</returns>
		Stream Compress(Stream output);

		/// <summary>Returns a new input stream which will decompress all data before passing to the given input stream.</summary>
		/// <param name="output">The input stream to pass the uncompressed data from.</param>
		/// <returns>A new stream which will decompress input data.</returns>
		Stream Decompress(Stream output);
	}
}
