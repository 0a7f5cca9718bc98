namespace MTD.Views
{
	/// <summary>
	/// A buff mark that fades in, loops and fades out: BuffStart, BuffLoop, BuffEnd, then BuffNone
	/// while off.
	/// </summary>
	public class BuffAnimator : SkeletonAnimator
	{
		public void Init()
		{
			Init("BuffNone", null);
		}

		public void StartBuff()
		{
			PlayAnimation("BuffStart");
			AppendAnimation("BuffLoop", true);
		}

		public void EndBuff()
		{
			PlayAnimation("BuffEnd");
			AppendAnimation("BuffNone", true);
		}

		/// <summary>
		/// True from BuffStart until BuffEnd begins.
		/// </summary>
		public bool IsOn
		{
			get { return CurrentAnimation == "BuffStart" || CurrentAnimation == "BuffLoop"; }
		}
	}
}
