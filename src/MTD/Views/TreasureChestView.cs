namespace MTD.Views
{
	/// <summary>
	/// The chest the player guards at the TreasureChest waypoint; MapView plays its clips
	/// (TransitionIn, Idle, TransitionOut, None).
	/// </summary>
	public class TreasureChestView : BaseView
	{
		public SkeletonAnimator TreasureChestAnimator;

		/// <summary>
		/// Shown only once the tutorial's chest throw has placed it.
		/// </summary>
		public void Init()
		{
			TreasureChestAnimator.Init(UserService.IsTutorialFinished("Wave3LikeBubble") ? "Idle" : "None", null);
		}
	}
}
