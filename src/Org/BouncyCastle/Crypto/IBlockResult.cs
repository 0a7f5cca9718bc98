/*
 * Delivers a computed result as a new array or into a caller's buffer at an offset.
 */
namespace Org.BouncyCastle.Crypto
{
	public interface IBlockResult
	{
		byte[] Collect();

		int Collect(byte[] destination, int offset);
	}
}
