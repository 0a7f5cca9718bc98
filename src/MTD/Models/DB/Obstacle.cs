/*
 * Maps rows of the obstacle table, giving each obstacle a slot number and an integer health value.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    [Table("obstacle")]
    public class Obstacle : IDataAccessObject
    {
        public Obstacle()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("obstacle_id")]
        public int ObstacleId
        {
            get;
            set;
        }

        /// <summary>
        /// slot is indexed but not unique, so several obstacles may share one slot.
        /// </summary>
        [Column("slot"), Indexed]
        public int Slot
        {
            get;
            set;
        }

        [Column("health")]
        public int Health
        {
            get;
            set;
        }
    }
}
