/*
 * Multiplies blocks in place by the GCM hash key H set by Init.
 */
namespace Org.BouncyCastle.Crypto.Modes.Gcm
{
	public interface IGcmMultiplier
	{
		void Init(byte[] H);

		void MultiplyH(byte[] x);
	}
}
