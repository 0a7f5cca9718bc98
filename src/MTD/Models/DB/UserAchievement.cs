/*
 * Stores a player's progress toward one achievement as a running amount kept in a 64-bit column.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the save table "user_achievement"; MTDSQLiteDatabaseService.Upgrade creates it.
    /// </summary>
    [Table("user_achievement")]
    public class UserAchievement : IDataAccessObject
    {
        public UserAchievement()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("user_achievement_id")]
        public int UserAchievementId
        {
            get; set;
        }

        /// <summary>
        /// Indexed for lookup by achievement but not unique, so the table accepts two rows for the
        /// same achievement.
        /// </summary>
        [Indexed]
        [Column("achievement_id")]
        public int AchievementId
        {
            get; set;
        }

        [Column("amount")]
        public long Amount
        {
            get; set;
        }
    }
}
