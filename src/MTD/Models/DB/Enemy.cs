/*
 * Maps rows of the enemy table, giving each enemy an integer order plus string type, icon, element
 * and display type values. The enemy_skill and enemy_text tables carry an enemy_id column that
 * matches this key.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    [Table("enemy")]
    public class Enemy : IDataAccessObject
    {
        public Enemy()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("enemy_id")]
        public int EnemyId
        {
            get;
            set;
        }
        [Column("order")]
        public int Order
        {
            get;
            set;
        }
        [Column("enemy_type")]
        public string EnemyType
        {
            get;
            set;
        }
        [Column("icon")]
        public string Icon
        {
            get;
            set;
        }

        [Column("element")]
        public string Element
        {
            get;
            set;
        }

        [Column("display_type")]
        public string DisplayType
        {
            get;
            set;
        }
    }
}
