using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the save table "user_enemy"; MTDSQLiteDatabaseService.Upgrade creates it.
    /// </summary>
    [Table("user_enemy")]
    public class UserEnemy : IDataAccessObject
    {
        /// <summary>
        /// The ORM needs a parameterless constructor to build rows.
        /// </summary>
        public UserEnemy()
        {
        }

        [PrimaryKey]
        [Column("enemy_id")]
        public int EnemyId
        {
            get; set;
        }

        [Column("is_unlocked")]
        public bool IsUnlocked
        {
            get; set;
        }

        [Column("is_new")]
        public bool IsNew
        {
            get; set;
        }
    }
}
