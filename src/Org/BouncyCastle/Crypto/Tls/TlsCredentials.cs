namespace Org.BouncyCastle.Crypto.Tls
{
	/// <summary>Marker interface for classes holding TLS authentication credentials.</summary>
	public interface TlsCredentials
	{
		/// <summary>
		/// Return the TLS <see cref="Certificate"/> that will be returned to the peer in the TLS Certificate message.
		/// </summary>
		/// <remarks>Returning null is valid, and indicates that we do not have a certificate to send.</remarks>
		Certificate Certificate { get; }
	}
}
