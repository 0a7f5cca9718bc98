namespace Org.BouncyCastle.Crypto.Tls
{
	/// <summary>
	/// NotifyServerCertificate returns void, so the only way it can reject a chain is by throwing;
	/// returning normally lets the handshake go on. GetClientCredentials is reached only after the
	/// server sends a certificate request, so a client that never expects one still has to
	/// implement it.
	/// </summary>
	public interface TlsAuthentication
	{
		/// <summary>Called by the protocol handler to report the server certificate.</summary>
		/// <remarks>
		/// This method is responsible for certificate verification and validation
		/// of the server certificate validation and matching the hostname of the endpoint.
		/// </remarks>
		/// <param name="serverCertificate">the server certificate</param>
		void NotifyServerCertificate(Certificate serverCertificate);

		/// <summary>
		/// return client credentials in response to server's certificate request
		/// </summary>
		/// <param name="context">
		/// The <see cref="TlsContext">context</see> of the TlsClient instance.
		/// </param>
		/// <param name="certificateRequest">
		/// A <see cref="CertificateRequest"/>.
		/// </param>
		/// <returns>
		/// A <see cref="TlsCredentials"/> which carries a list of Certificate objects, a
		///  <see cref="TlsSignerCredentials">signer credentials</see> object, or a
		/// <see cref="TlsEncryptionCredentials">encryption credentials</see> object.
		/// </returns>
		/// <remarks>
		/// <p>A TLS server may request client credentials. In response, the client will call
		/// this method and return a Certificate or null if it does not have any
		/// appropriate certificates. If a valid certificate list is returned, the client
		/// should generally expect a subsequent call to
		/// GetClientCredentials(CertificateStatus).
		/// </p><p>
		/// The client may optionally return a <see cref="TlsEncryptionCredentials"/> object which
		/// matches one of the received <see cref="CertificateRequest.CertificateAuthorities"/> and supports
		/// any of the negotiated key exchange algorithms instead of a Certificate.
		/// In this case, no signature would be generated. This style of client authentication
		/// is only supported in TLS 1.0 and SSL 3.0 (cf. RFC 5246 7.4.4)
		/// </p>
		/// </remarks>
		TlsCredentials GetClientCredentials(TlsContext context, CertificateRequest certificateRequest);
	}
}
