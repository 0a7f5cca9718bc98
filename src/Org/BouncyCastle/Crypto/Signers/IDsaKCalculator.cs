/*
 * Supplies the per-signature nonce k for DSA-style signing, either random or derived from key and
 * message.
 */
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;

namespace Org.BouncyCastle.Crypto.Signers
{
	public interface IDsaKCalculator
	{
		bool IsDeterministic { get; }

		void Init(BigInteger n, SecureRandom random);

		void Init(BigInteger n, BigInteger d, byte[] message);

		BigInteger NextK();
    }
}
