/*
 * Maps rows of the bonus table through the Column names below. Each bonus has a type, a long base
 * amount, a float factor, a wave count, a duration, a weight and an event-only flag.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    [Table("bonus")]
    public class Bonus : IDataAccessObject
    {
        public Bonus()
        {
        }

        /// <summary>
        /// AutoIncrement lets SQLite assign this id when the row is inserted.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        [Column("bonus_id")]
        public int BonusId
        {
            get; set;
        }

        [Column("bonus_type")]
        public string BonusType
        {
            get; set;
        }

        [Column("base_amount")]
        public long BaseAmount
        {
            get; set;
        }

        [Column("factor")]
        public float Factor
        {
            get; set;
        }

        [Column("wave_count")]
        public int WaveCount
        {
            get; set;
        }

        [Column("duration")]
        public int Duration
        {
            get; set;
        }

        [Column("weight")]
        public int Weight
        {
            get; set;
        }

        [Column("event_only")]
        public bool EventOnly
        {
            get; set;
        }
    }
}
