using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the save table "user_tower_group"; MTDSQLiteDatabaseService.Upgrade creates it.
    /// </summary>
    [Table("user_tower_group")]
    public class UserTowerGroup : IDataAccessObject
    {
        /// <summary>
        /// The ORM needs a parameterless constructor to build rows.
        /// </summary>
        public UserTowerGroup()
        {
        }

        [PrimaryKey]
        [Column("tower_group_id")]
        public int TowerGroupId
        {
            get; set;
        }

        [Column("evolution_level")]
        public int EvolutionLevel
        {
            get; set;
        }
    }
}
