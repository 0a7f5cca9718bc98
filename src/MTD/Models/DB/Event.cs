/*
 * Maps rows of the event table, linking an event id to a tower id, an enemy id, an icon and an
 * integer enemy rate type.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    [Table("event")]
    public class Event : IDataAccessObject
    {
        public Event()
        {
        }

        /// <summary>
        /// There is no AutoIncrement here, so the caller must supply event_id, and SQLite rejects
        /// an insert that repeats an existing id.
        /// </summary>
        [PrimaryKey]
        [Column("event_id")]
        public int EventId
        {
            get;
            set;
        }

        [Column("tower_id")]
        public int TowerId
        {
            get;
            set;
        }

        [Column("enemy_id")]
        public int EnemyId
        {
            get;
            set;
        }

        [Column("event_icon")]
        public string EventIcon
        {
            get;
            set;
        }

        [Column("enemy_rate_type")]
        public int EnemyRateType
        {
            get;
            set;
        }
    }
}
