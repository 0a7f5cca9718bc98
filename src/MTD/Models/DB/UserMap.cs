/*
 * Keeps the player's progress on each map as one row keyed by the map id: wave record, completion
 * count and two flags.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the save table "user_map"; MTDSQLiteDatabaseService.Upgrade creates it.
    /// </summary>
    [Table("user_map")]
    public class UserMap : IDataAccessObject
    {
        public UserMap()
        {
        }

        /// <summary>
        /// The map id is supplied rather than generated, so the key allows at most one progress row
        /// per map.
        /// </summary>
        [PrimaryKey]
        [Column("map_id")]
        public int MapId
        {
            get; set;
        }

        [Column("wave_record")]
        public int WaveRecord
        {
            get; set;
        }

        [Column("complete_count")]
        public int CompleteCount
        {
            get; set;
        }

        /// <summary>
        /// The SQLite mapper stores bool columns as integers holding 0 or 1.
        /// </summary>
        [Column("rewarded")]
        public bool Rewarded
        {
            get; set;
        }

        [Column("played")]
        public bool Played
        {
            get; set;
        }
    }
}
