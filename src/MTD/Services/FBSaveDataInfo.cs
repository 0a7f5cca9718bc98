namespace MTD.Services
{
	/// <summary>
	/// A save kept on the Facebook save server: the database (base64) with the figures shown
	/// before restoring it.
	/// </summary>
	public class FBSaveDataInfo
	{
		public string Version { get; set; }
		public string Data { get; set; }
		public long Coins { get; set; }
		public long Gems { get; set; }
		public long OwnedTower { get; set; }
		/// <summary>
		/// Unix seconds, UTC.
		/// </summary>
		public long LastServerUpdatedTime { get; set; }
	}
}
