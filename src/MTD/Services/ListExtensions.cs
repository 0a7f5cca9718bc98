using System;
using System.Collections.Generic;
using System.Linq;

namespace MTD.Services
{
	/// <summary>
	/// The random picks of the game's lists. The in-place shuffle serves UserService's picks
	/// (master power-ups, tower choices); without it the calls bind to LINQ's Shuffle, whose
	/// shuffled copy is dropped.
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

		/// <summary>
		/// Picks by weight: with weights 3 and 1 a roll below 0.75 picks the first. A roll past
		/// every weight falls on the last entry; an empty list gives the default.
		/// </summary>
		public static T PickByWeight<T>(this IList<T> list, Func<T, int> weight)
		{
			var random = UnityEngine.Random.value * list.Sum(weight);
			foreach (var item in list)
			{
				if (random <= weight(item))
				{
					return item;
				}
				random -= weight(item);
			}
			return list.LastOrDefault();
		}
	}
}
