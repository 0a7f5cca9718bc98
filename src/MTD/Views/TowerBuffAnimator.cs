using UnityEngine;

namespace MTD.Views
{
	/// <summary>
	/// The attack and speed marks a tower shows while a neighbouring buff tower boosts it.
	/// </summary>
	public class TowerBuffAnimator : MonoBehaviour
	{
		public BuffAnimator AttackBuffAnimator;
		public BuffAnimator SpeedBuffAnimator;

		public void Init()
		{
			AttackBuffAnimator.Init();
			SpeedBuffAnimator.Init();
		}

		/// <summary>
		/// buffType is "Attack" or "Speed"; a mark already on is left playing.
		/// </summary>
		public void CheckAddBuff(string buffType)
		{
			var buffAnimator = GetBuffAnimator(buffType);
			if (!buffAnimator.IsOn)
			{
				buffAnimator.StartBuff();
			}
		}

		public void CheckRemoveBuff(string buffType)
		{
			var buffAnimator = GetBuffAnimator(buffType);
			if (buffAnimator.IsOn)
			{
				buffAnimator.EndBuff();
			}
		}

		private BuffAnimator GetBuffAnimator(string buffType)
		{
			return buffType == "Attack" ? AttackBuffAnimator : SpeedBuffAnimator;
		}
	}
}
