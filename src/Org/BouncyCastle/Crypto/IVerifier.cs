namespace Org.BouncyCastle.Crypto
{
	/// <summary>
	/// Both overloads check a signature against the data already written to the calculator stream;
	/// the second reads only length bytes starting at off.
	/// </summary>
	public interface IVerifier
	{
		/// <summary>
		/// Verify the <see cref="T:System.Byte"/> array is the correct signature for the data stream bytes received from the
		/// digest accumulator.
		/// </summary>
		/// <param name="data">The bytes received from the accumulator so far.</param>
		/// <returns>True if the signature is verified.</returns>
		/// <seealso cref="M:Org.BouncyCastle.Crypto.IStreamCalculator.GetResult"/>
		bool IsVerified(byte[] data);

		/// <summary>
		/// Verify the signature against the first Length bytes of the passed in array.
		/// </summary>
		/// <param name="source">Array containing signature.</param>
		/// <param name="off">Offset in the array the signature starts at.</param>
		/// <param name="length">Length of the signature within the array.</param>
		/// <returns>True if the signature is verified.</returns>
		/// <seealso cref="M:Org.BouncyCastle.Crypto.IStreamCalculator.GetResult"/>
		bool IsVerified(byte[] source, int off, int length);
	}
}
