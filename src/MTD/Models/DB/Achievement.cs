/*
 * Maps each row of the achievement table onto this class through SQLite4Unity3d attributes. A row
 * pairs an achievement type and a long amount with a reward currency type, a reward amount and an
 * icon.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    [Table("achievement")]
    public class Achievement : IDataAccessObject
    {
        /// <summary>
        /// The mapper needs a parameterless constructor to build an instance for every row it
        /// reads.
        /// </summary>
        public Achievement()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("achievement_id")]
        public int AchievementId
        {
            get; set;
        }

        [Column("achievement_type")]
        public string AchievementType
        {
            get; set;
        }

        [Column("amount")]
        public long Amount
        {
            get; set;
        }

        [Column("reward_currency_type")]
        public string RewardCurrencyType
        {
            get; set;
        }

        [Column("reward_currency_amount")]
        public int RewardCurrencyAmount
        {
            get; set;
        }

        [Column("icon")]
        public string Icon
        {
            get; set;
        }
    }
}
