namespace MTD.Views
{
	/// <summary>
	/// A timed effect on a tower or an enemy: its type, the seconds left and its strength.
	/// </summary>
	public class Debuff
	{
		public string DebuffType { get; set; }
		public float Duration { get; set; }
		public float Amount { get; set; }
	}
}
