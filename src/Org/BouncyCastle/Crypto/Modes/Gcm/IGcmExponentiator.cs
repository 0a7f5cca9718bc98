/*
 * Computes powers of the GCM field element set by Init, writing each into output.
 */
namespace Org.BouncyCastle.Crypto.Modes.Gcm
{
	public interface IGcmExponentiator
	{
		void Init(byte[] x);

		void ExponentiateX(long pow, byte[] output);
	}
}
