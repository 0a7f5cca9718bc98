using System.Collections.Generic;

namespace MTD.Services
{
	/// <summary>
	/// The in-place shuffle UserService's random picks use (master power-ups, tower choices); without
	/// it the calls bind to LINQ's Shuffle, whose shuffled copy is dropped.
	/// </summary>
	public static class ListExtensions
	{
		public static void Shuffle<T>(this IList<T> list)
		{
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T item = list[i];
				list[i] = list[j];
				list[j] = item;
			}
		}
	}
}
