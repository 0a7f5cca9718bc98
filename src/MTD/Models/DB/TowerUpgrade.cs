/*
 * Holds one tower_upgrade row, found by growth type and level, giving the stats at that level
 * together with a currency type and the amounts to pay.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the "tower_upgrade" table: per growth type and level, the stats and the cost of reaching that level.
    /// </summary>
    [Table("tower_upgrade")]
    public class TowerUpgrade : IDataAccessObject
    {
        public TowerUpgrade()
        {
        }

        /// <summary>
        /// Growth type and level are indexed separately and are not unique together, so only this
        /// generated key tells duplicate rows apart.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        [Column("tower_upgrade_id")]
        public int TowerUpgradeId
        {
            get; set;
        }

        [Column("growth_type"), Indexed]
        public string GrowthType
        {
            get; set;
        }

        [Column("level"), Indexed]
        public int Level
        {
            get; set;
        }

        [Column("attack")]
        public int Attack
        {
            get; set;
        }

        [Column("buff")]
        public int Buff
        {
            get; set;
        }

        [Column("speed")]
        public float Speed
        {
            get; set;
        }

        [Column("range")]
        public float Range
        {
            get; set;
        }

        [Column("impact_radius")]
        public float ImpactRadius
        {
            get; set;
        }

        /// <summary>
        /// Critical chance is a float with no range check here, so any value read from the table
        /// passes through unchanged.
        /// </summary>
        [Column("critical_chance")]
        public float CriticalChance
        {
            get; set;
        }

        [Column("upgrade_currency_type")]
        public string UpgradeCurrencyType
        {
            get; set;
        }

        /// <summary>
        /// Costs are 64-bit, so they hold values past an int's limit of 2,147,483,647, unlike the
        /// int stat columns Attack and Buff.
        /// </summary>
        [Column("upgrade_currency_amount")]
        public long UpgradeCurrencyAmount
        {
            get; set;
        }

        [Column("master_coin_amount")]
        public long MasterCoinAmount
        {
            get; set;
        }
    }
}
