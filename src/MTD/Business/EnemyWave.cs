namespace MTD.Business
{
    #region Class: EnemyWave
    /// <summary>
    /// One enemy's part in one wave of a map: how it acts, how strong it is and what it drops.
    /// </summary>
    public class EnemyWave
    {
        public EnemyWave()
        {
        }

        public int EnemyWaveId { get; set; }
        public int MapId { get; set; }
        public int Wave { get; set; }
        public int EnemyId { get; set; }
        public string EnemyType { get; set; }
        public string HeroActionType { get; set; }
        public long Health { get; set; }
        public float Defence { get; set; }
        public float Speed { get; set; }
        public long Attack { get; set; }
        public long Coin { get; set; }
        public float OrbDropChance { get; set; }
        public float GemDropChance { get; set; }
        public int PowerStoneDrop { get; set; }
        public int EvoGemDrop { get; set; }
        public long MasterCoin { get; set; }
        /// <summary>
        /// The weight of this row among the enemies a summoner of the same wave can call; 0 for
        /// one that is never summoned.
        /// </summary>
        public int SummonWeight { get; set; }
    }
    #endregion
}
