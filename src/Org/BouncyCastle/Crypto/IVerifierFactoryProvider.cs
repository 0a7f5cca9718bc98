/*
 * Builds a verifier factory for the algorithm described by the given details object.
 */
namespace Org.BouncyCastle.Crypto
{
	public interface IVerifierFactoryProvider
	{
		IVerifierFactory CreateVerifierFactory(object algorithmDetails);
	}
}
