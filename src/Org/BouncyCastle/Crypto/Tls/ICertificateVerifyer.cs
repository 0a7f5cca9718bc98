/*
 * Decides whether a server certificate chain is acceptable for the target URI.
 */
using System;
namespace Org.BouncyCastle.Crypto.Tls
{
	public interface ICertificateVerifyer
	{
		bool IsValid(Uri targetUri, Asn1.X509.X509CertificateStructure[] certs);
	}
}
