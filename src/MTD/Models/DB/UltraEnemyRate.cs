using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the "ultra_enemy_rate" table: per map and rate type, how often the event enemy appears and the stones it drops.
    /// </summary>
    [Table("ultra_enemy_rate")]
    public class UltraEnemyRate : IDataAccessObject
    {
        /// <summary>
        /// The ORM needs a parameterless constructor to build rows.
        /// </summary>
        public UltraEnemyRate()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("ultra_enemy_rate_id")]
        public int UltraEnemyRateId
        {
            get; set;
        }

        [Column("map_id"), Indexed]
        public int MapId
        {
            get; set;
        }

        [Column("rate_type"), Indexed]
        public int RateType
        {
            get; set;
        }

        [Column("appear_chance")]
        public float AppearChance
        {
            get; set;
        }

        [Column("stone_drop_min")]
        public int StoneDropMin
        {
            get; set;
        }

        [Column("stone_drop_max")]
        public int StoneDropMax
        {
            get; set;
        }
    }
}
