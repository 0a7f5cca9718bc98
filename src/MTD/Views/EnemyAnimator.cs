namespace MTD.Views
{
	/// <summary>
	/// Animator of an enemy; one pooled view shows any enemy, so Init loads that enemy's skeleton.
	/// </summary>
	public class EnemyAnimator : SkeletonAnimator
	{
		public void Init(int enemyId, string animationName)
		{
			InitSkeleton("Enemy" + enemyId);
			PlayAnimation(animationName, true);
		}
	}
}
