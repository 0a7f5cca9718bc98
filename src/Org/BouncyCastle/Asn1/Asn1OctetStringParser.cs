/*
 * Parses an ASN.1 OCTET STRING, giving its contents as a stream or a whole object.
 */
using System.IO;

namespace Org.BouncyCastle.Asn1
{
	public interface Asn1OctetStringParser
		: IAsn1Convertible
	{
		Stream GetOctetStream();
	}
}
