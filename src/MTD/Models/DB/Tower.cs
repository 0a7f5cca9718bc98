using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the "tower" table. The ids are fixed: the code names some towers by id, so the key is not AutoIncrement. A tower's group, evolution level and cost come from evolution_group.
    /// </summary>
    [Table("tower")]
    public class Tower : IDataAccessObject
    {
        /// <summary>
        /// The ORM needs a parameterless constructor to build rows.
        /// </summary>
        public Tower()
        {
        }

        [PrimaryKey]
        [Column("tower_id")]
        public int TowerId
        {
            get; set;
        }

        [Column("tower_type")]
        public string TowerType
        {
            get; set;
        }

        [Column("gacha_level_bonus_type")]
        public string GachaLevelBonusType
        {
            get; set;
        }

        [Column("growth_type")]
        public string GrowthType
        {
            get; set;
        }

        [Column("rarity")]
        public string Rarity
        {
            get; set;
        }

        [Column("gacha_weight")]
        public int GachaWeight
        {
            get; set;
        }

        [Column("block_gacha_type")]
        public string BlockGachaType
        {
            get; set;
        }

        [Column("element")]
        public string Element
        {
            get; set;
        }

        [Column("ignore_power_stone")]
        public bool IgnorePowerStone
        {
            get; set;
        }
    }
}
