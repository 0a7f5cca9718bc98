using System;

namespace MTD.Services
{
	/// <summary>
	/// Marks a UserService property whose getter loads data, so PreloadAsync reads it during
	/// the start instead of on first use.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class PreloadAttribute : Attribute
	{
	}
}
