/*
 * Derives a shared BigInteger secret from a peer public key after Init.
 */
using Org.BouncyCastle.Math;

namespace Org.BouncyCastle.Crypto
{
	public interface IBasicAgreement
	{
		void Init(ICipherParameters parameters);

		int GetFieldSize();

		BigInteger CalculateAgreement(ICipherParameters pubKey);
	}
}
