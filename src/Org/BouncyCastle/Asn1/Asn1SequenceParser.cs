/*
 * Parses an ASN.1 SEQUENCE one element per ReadObject call, or converts it whole.
 */
namespace Org.BouncyCastle.Asn1
{
	public interface Asn1SequenceParser
		: IAsn1Convertible
	{
		IAsn1Convertible ReadObject();
	}
}
