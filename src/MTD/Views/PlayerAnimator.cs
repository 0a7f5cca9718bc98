namespace MTD.Views
{
	/// <summary>
	/// Animator of the player character; its skill_attack and chest_throw events drive the map.
	/// </summary>
	public class PlayerAnimator : SkeletonAnimator
	{
		public void InitWithAnimation(string animationName)
		{
			Init(animationName, null);
		}
	}
}
