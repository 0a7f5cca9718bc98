using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the "wave_config" table. EnemySequence lists the wave's nodes, comma separated: "count-enemyId", or "seconds-t" for a pause.
    /// </summary>
    [Table("wave_config")]
    public class WaveConfig : IDataAccessObject
    {
        /// <summary>
        /// The ORM needs a parameterless constructor to build rows.
        /// </summary>
        public WaveConfig()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("wave_config_id")]
        public int WaveConfigId
        {
            get; set;
        }

        [Column("map_id"), Indexed]
        public int MapId
        {
            get; set;
        }

        [Column("wave"), Indexed]
        public int Wave
        {
            get; set;
        }

        [Column("salesman_appear")]
        public bool SalesmanAppear
        {
            get; set;
        }

        [Column("enemy_sequence")]
        public string EnemySequence
        {
            get; set;
        }

        [Column("first_clear_earn_orb")]
        public long FirstClearEarnOrb
        {
            get; set;
        }
    }
}
