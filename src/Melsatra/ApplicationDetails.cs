using System.Collections.Generic;
using System.Linq;

namespace Melsatra
{
	/// <summary>
	/// What a game tells the framework about its build: the version string "major.minor.patch"
	/// and whether the cheat buttons are on.
	/// </summary>
	public abstract class ApplicationDetails
	{
		public abstract string Version { get; }

		public virtual bool EnableCheat
		{
			get { return false; }
		}

		public IList<int> GetApplicationVersion()
		{
			return GetApplicationVersion(Version);
		}

		/// <summary>
		/// "1.13.4" gives [1, 13, 4]; a part that is not a number counts as 0.
		/// </summary>
		public static IList<int> GetApplicationVersion(string version)
		{
			return version.Split('.').Select(x => { int part; int.TryParse(x, out part); return part; }).ToList();
		}
	}
}
