namespace MTD.Views
{
	/// <summary>
	/// The boss of an Element map: towers add to the run's damage but cannot kill it. At Exit it
	/// meets the player, whose chosen skills decide through MapView.ElementBossMeetEnd whether it
	/// dies or the wave is lost.
	/// </summary>
	public class ElementBossEnemyView : EnemyView
	{
		public string Element
		{
			get { return Enemy.Element; }
		}

		/// <summary>
		/// Set by the skill fight (SkillDamagePanelView) from the damage of the run.
		/// </summary>
		public bool CanDie { get; set; }

		protected override void OnHealthDepleted()
		{
		}

		protected override void GetNextWaypoint()
		{
			if (_currentWaypoint.name == "Exit")
			{
				_targetWaypoint = null;
				EnemyAnimator.PlayAnimation(GetAnimationName("Idle"), true);
				ViewManager.MapView.ElementBossMeetEnd(this);
				return;
			}

			base.GetNextWaypoint();
		}
	}
}
