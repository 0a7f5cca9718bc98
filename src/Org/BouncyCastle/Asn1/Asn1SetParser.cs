/*
 * Parses an ASN.1 SET one element per ReadObject call, or converts it whole.
 */
namespace Org.BouncyCastle.Asn1
{
	public interface Asn1SetParser
		: IAsn1Convertible
	{
		IAsn1Convertible ReadObject();
	}
}
