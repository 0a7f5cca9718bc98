namespace Org.BouncyCastle.Crypto.Tls
{
	/// <summary>
	/// Called when the server requests a client certificate; the returned credentials' Certificate
	/// may be null, and then no certificate is sent.
	/// </summary>
	public interface IClientCredentialsProvider
	{
		/// <summary>
		/// Return client credentials in response to server's certificate request
		/// </summary>
		/// <param name="context">The <see cref="TlsContext">context</see> of the current connection.</param>
		/// <param name="certificateRequest">Details of the certificate request</param>
		/// <returns>The <see cref="TlsCredentials">credentials</see> to be used for the client's response</returns>
		/// <remarks>Any of the three client credential types (<see cref="TlsAgreementCredentials"/>, <see cref="TlsEncryptionCredentials"/>, <see cref="TlsSignerCredentials"/>) may be returned, as requested by the server</remarks>
		TlsCredentials GetClientCredentials(TlsContext context, CertificateRequest certificateRequest);
	}
}
