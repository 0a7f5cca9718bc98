/*
 * Holds one saved row per event, keyed by the event's own id. Each row keeps knome and ultra stone
 * counts and a long last start time.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the save table "user_event"; MTDSQLiteDatabaseService.Upgrade creates it.
    /// </summary>
    [Table("user_event")]
    public class UserEvent : IDataAccessObject
    {
        public UserEvent()
        {
        }

        /// <summary>
        /// Without AutoIncrement the caller sets EventId, and the key allows only one row per event
        /// id.
        /// </summary>
        [PrimaryKey]
        [Column("event_id")]
        public int EventId
        {
            get; set;
        }

        [Column("knomes_caught")]
        public int KnomesCaught
        {
            get; set;
        }

        [Column("ultra_stone_earn")]
        public int UltraStoneEarn
        {
            get; set;
        }

        [Column("last_start_time")]
        public long LastStartTime
        {
            get; set;
        }
    }
}
