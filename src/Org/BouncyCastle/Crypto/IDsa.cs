using Org.BouncyCastle.Math;

namespace Org.BouncyCastle.Crypto
{
	/// <summary>
	/// A signature is the pair (r, s); the message passed in is already a digest, not raw data.
	/// </summary>
	public interface IDsa
	{
		string AlgorithmName
		{
			get;
		}

		/// <summary>
		/// When forSigning is true the parameters hold a private key; when false, a public key for
		/// VerifySignature.
		/// </summary>
		void Init(bool forSigning, ICipherParameters parameters);

		/**
		* X9.62 - 1998<br/>
		* <br/>
		* Generate a signature for the given message using the key we were
		* initialised with. For conventional DSA the message should be a SHA-1
		* hash of the message of interest.
		* 
		* @param message the message that will be verified later.
		* @return two big integers representing the r and s values respectively.
		*/
		BigInteger[] GenerateSignature(byte[] message);

		/**
		* X9.62 - 1998,<br/>
		* J.3.1, Page 152, ECDSA Signature/Verification Equations.<br/>
		* <br/>
		* Verify the signature for the given message using the key we were
		* initialised with. For conventional DSA the message should be a SHA-1
		* hash of the message of interest.
		*
		* @param message the message that was supposed to have been signed.
		* @param r the r signature value.
		* @param s the s signature value.
		*/
		bool VerifySignature(byte[] message, BigInteger r, BigInteger s);
	}
}
