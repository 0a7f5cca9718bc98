/*
 * Records the player's results for each map and wave under a generated key: a long completion
 * count and two collect counts.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the save table "user_wave"; MTDSQLiteDatabaseService.Upgrade creates it.
    /// </summary>
    [Table("user_wave")]
    public class UserWave : IDataAccessObject
    {
        public UserWave()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("user_wave_id")]
        public int UserWaveId
        {
            get; set;
        }

        /// <summary>
        /// MapId and Wave each have their own index rather than one combined index, and neither is
        /// unique, so one map and wave pair can appear in several rows.
        /// </summary>
        [Indexed]
        [Column("map_id")]
        public int MapId
        {
            get; set;
        }

        [Indexed]
        [Column("wave")]
        public int Wave
        {
            get; set;
        }

        [Column("complete_count")]
        public long CompleteCount
        {
            get; set;
        }

        [Column("hero_enemy_collect_count")]
        public int HeroEnemyCollectCount
        {
            get; set;
        }

        [Column("special_enemy_collect_count")]
        public int SpecialEnemyCollectCount
        {
            get; set;
        }
    }
}
