using System.IO;

namespace Org.BouncyCastle.Crypto
{
	public interface IStreamCalculator
	{
		/// <summary>
		/// Write all input to Stream before calling GetResult to finish.
		/// </summary>
		Stream Stream { get; }

		/// <summary>
		/// Finish the operation.
		/// </summary>
		/// <returns>A block result containing the result of the calculation.</returns>
		object GetResult();
	}
}
