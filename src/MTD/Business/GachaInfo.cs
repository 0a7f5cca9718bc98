namespace MTD.Business
{
    #region Class: GachaInfo
    /// <summary>
    /// What one summon gave: the tower and its pieces, or the currency paid back for a tower
    /// already at its top gacha level.
    /// </summary>
    public class GachaInfo
    {
        public UserTower UserTower { get; set; }
        public int PieceCount { get; set; }
        public bool IsGachaLevelUp { get; set; }
        public string RewardCurrencyType { get; set; }
        public long RewardCurrencyAmount { get; set; }
    }
    #endregion
}
