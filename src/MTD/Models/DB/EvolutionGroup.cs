/*
 * Maps rows of the evolution_group table, each placing one tower_id into a tower_group at an
 * evolution level with an evolution cost.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    [Table("evolution_group")]
    public class EvolutionGroup : IDataAccessObject
    {
        public EvolutionGroup()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("evolution_group_id")]
        public int EvolutionGroupId
        {
            get;
            set;
        }

        /// <summary>
        /// tower_group and evolution_level are plain columns, so many rows may share a group, and
        /// nothing prevents two rows with the same group and level.
        /// </summary>
        [Column("tower_group")]
        public int TowerGroup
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

        [Column("evolution_level")]
        public int EvolutionLevel
        {
            get;
            set;
        }

        [Column("evolution_cost")]
        public int EvolutionCost
        {
            get;
            set;
        }
    }
}
