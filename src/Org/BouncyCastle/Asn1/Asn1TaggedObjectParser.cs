/*
 * Parses an ASN.1 tagged object, reporting its tag and yielding an explicit or implicit inner
 * parser.
 */
namespace Org.BouncyCastle.Asn1
{
	public interface Asn1TaggedObjectParser
		: IAsn1Convertible
	{
		int TagNo { get; }

		IAsn1Convertible GetObjectParser(int tag, bool isExplicit);
	}
}
