namespace Org.BouncyCastle.Crypto.Tls
{
	/// <summary>
	/// A generic TLS agreement credentials interface.
	/// </summary>
	/// <remarks>
	/// This can be used to implement a key pair that is both a <see cref="TlsCredentials"/> and
	/// a <see cref="TlsAgreementCredentials"/>. Alternatively a custom implementation of
	/// <see cref="TlsAgreementCredentials"/> can be used to take advantage of some external
	/// service, e.g. a trusted platform module (TPM).
	/// </remarks>
	public interface TlsAgreementCredentials : TlsCredentials
	{
		/// <summary>
		/// Calculate an agreement based on a peer public key parameter.
		/// </summary>
		/// <param name="peerPublicKey">The public key parameter of the peer.</param>
		/// <returns>The agreement as a byte array.</returns>
		byte[] GenerateAgreement(AsymmetricKeyParameter peerPublicKey);
	}
}
