namespace Org.BouncyCastle.Crypto
{
	/// <summary>
	/// Write the data to the calculator's Stream, then GetResult yields the signature.
	/// </summary>
	public interface ISignatureFactory
	{
		/// <summary>The name of the signature algorithm used for signing.</summary>
		object AlgorithmDetails { get; }

		/// <summary>
		/// Creates an <see cref="IStreamCalculator"/> for a signing operation, whose <see cref="IStreamCalculator.Stream">Stream</see>
		/// can be used to build the object to be signed.
		/// </summary>
		IStreamCalculator CreateCalculator();
	}
}
