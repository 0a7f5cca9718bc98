/*
 * Stores the player's skills as rows under a database-generated key, looked up through the indexed
 * skill id. Each row has a level, an action type string and an unlock flag.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the save table "user_player_skill"; MTDSQLiteDatabaseService.Upgrade creates it.
    /// </summary>
    [Table("user_player_skill")]
    public class UserPlayerSkill : IDataAccessObject
    {
        public UserPlayerSkill()
        {
        }

        /// <summary>
        /// AutoIncrement makes SQLite, not the caller, pick this id when a row is inserted.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        [Column("user_player_skill_id")]
        public int UserPlayerSkillId
        {
            get; set;
        }

        /// <summary>
        /// The index speeds lookups by skill id but is not unique, so several rows may share one
        /// skill id.
        /// </summary>
        [Indexed]
        [Column("player_skill_id")]
        public int PlayerSkillId
        {
            get; set;
        }

        [Column("level")]
        public int Level
        {
            get; set;
        }

        [Column("action_type")]
        public string ActionType
        {
            get; set;
        }

        [Column("is_unlocked")]
        public bool IsUnlocked
        {
            get; set;
        }
    }
}
