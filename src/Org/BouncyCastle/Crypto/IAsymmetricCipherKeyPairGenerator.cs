/*
 * Generates asymmetric key pairs, after Init has been given the key generation parameters.
 */
using Org.BouncyCastle.Security;

namespace Org.BouncyCastle.Crypto
{
	public interface IAsymmetricCipherKeyPairGenerator
	{
		void Init(KeyGenerationParameters parameters);

		AsymmetricCipherKeyPair GenerateKeyPair();
	}
}
