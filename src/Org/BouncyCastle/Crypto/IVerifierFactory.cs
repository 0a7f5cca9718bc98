namespace Org.BouncyCastle.Crypto
{
	/// <summary>
	/// Mirrors signing: write the data to the calculator stream, then check the signature.
	/// </summary>
	public interface IVerifierFactory
    {
		/// <summary>
		/// The name of the signature algorithm used for
		/// verification.
		/// </summary>
		object AlgorithmDetails { get; }

		/// <summary>
		/// Creates an <see cref="IStreamCalculator"/> that collects the data to be verified.
		/// </summary>
		/// <returns>A calculator for a verification operation.</returns>
		IStreamCalculator CreateCalculator();
    }
}
