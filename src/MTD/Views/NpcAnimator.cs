namespace MTD.Views
{
	/// <summary>
	/// Animator of the salesman and the bonusman (clips Idle, Walk, WalkSad).
	/// </summary>
	public class NpcAnimator : SkeletonAnimator
	{
	}
}
