/*
 * Keeps tutorials as rows found by their indexed name. Each row holds a required tutorial name, an
 * action type string and a recorded flag.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the save table "user_tutorial"; MTDSQLiteDatabaseService.Upgrade creates it.
    /// </summary>
    [Table("user_tutorial")]
    public class UserTutorial : IDataAccessObject
    {
        public UserTutorial()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("user_tutorial_id")]
        public int UserTutorialId
        {
            get; set;
        }

        [Indexed]
        [Column("tutorial_name")]
        public string TutorialName
        {
            get; set;
        }

        /// <summary>
        /// Both names are plain strings with no foreign key, so a required name need not match any
        /// TutorialName row.
        /// </summary>
        [Column("require_tutorial_name")]
        public string RequireTutorialName
        {
            get; set;
        }

        [Column("action_type")]
        public string ActionType
        {
            get; set;
        }

        [Column("recorded")]
        public bool Recorded
        {
            get; set;
        }
    }
}
