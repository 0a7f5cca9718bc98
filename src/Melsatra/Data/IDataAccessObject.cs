namespace Melsatra.Data
{
	/// <summary>
	/// Marks a class that maps to a table, so the extension methods can write its rows.
	/// </summary>
	public interface IDataAccessObject
	{
	}
}
