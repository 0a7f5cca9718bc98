namespace Org.BouncyCastle.Crypto.Tls
{
	/// <summary>Interface for TLS 1.0/1.1 RSA encryption credentials.</summary>
	public interface TlsEncryptionCredentials : TlsCredentials
	{
		/// <summary>Decrypt the secret using these credentials.</summary>
		/// <param name="encryptedPreMasterSecret">The encrypted secret.</param>
		/// <returns>byte[] the decrypted secret.</returns>
		byte[] DecryptPreMasterSecret(byte[] encryptedPreMasterSecret);
	}
}
