/*
 * Parses an ASN.1 application-specific object, reading its contents one element per call.
 */
namespace Org.BouncyCastle.Asn1
{
	public interface IAsn1ApplicationSpecificParser
		: IAsn1Convertible
	{
		IAsn1Convertible ReadObject();
	}
}
