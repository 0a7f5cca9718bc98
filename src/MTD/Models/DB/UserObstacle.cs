using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the save table "user_obstacle"; MTDSQLiteDatabaseService.Upgrade creates it.
    /// </summary>
    [Table("user_obstacle")]
    public class UserObstacle : IDataAccessObject
    {
        /// <summary>
        /// The ORM needs a parameterless constructor to build rows.
        /// </summary>
        public UserObstacle()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("user_obstacle_id")]
        public int UserObstacleId
        {
            get; set;
        }

        [Indexed]
        [Column("slot")]
        public int Slot
        {
            get; set;
        }

        [Column("health")]
        public int Health
        {
            get; set;
        }
    }
}
