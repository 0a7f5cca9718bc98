namespace MTD.Views
{
	/// <summary>
	/// Animator of a tower on the map or on a panel; the epiphany (extra level) look is a skin.
	/// </summary>
	public class TowerAnimator : SkeletonAnimator
	{
		public void Init(int towerId, string animationName, bool isEpiphany)
		{
			InitSkeleton("Tower" + towerId);
			SetTowerSkin(isEpiphany);
			PlayAnimation(animationName, true);
		}

		public void SetTowerSkin(bool isEpiphany)
		{
			SetSkin(isEpiphany ? "Epiphany" : "default");
		}
	}
}
