namespace MTD.Views
{
	/// <summary>
	/// Animator of an obstacle (clips Stage1-4, their Hit and Break clips, Restore).
	/// </summary>
	public class ObstacleAnimator : SkeletonAnimator
	{
	}
}
