/*
 * Creates the TLS record cipher for negotiated encryption and MAC algorithm codes.
 */
namespace Org.BouncyCastle.Crypto.Tls
{
	public interface TlsCipherFactory
	{
		TlsCipher CreateCipher(TlsContext context, int encryptionAlgorithm, int macAlgorithm);
	}
}
