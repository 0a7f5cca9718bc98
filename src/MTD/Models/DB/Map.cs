/*
 * Maps rows of the map table. Each map belongs to a map group and has a string level and type, a
 * display order and image, and an unlock map id with an unlock type. It also holds the ids of a
 * boss enemy and a reward tower.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    [Table("map")]
    public class Map : IDataAccessObject
    {
        public Map()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("map_id")]
        public int MapId
        {
            get; set;
        }

        [Column("map_group_id")]
        public int MapGroupId
        {
            get; set;
        }

        /// <summary>
        /// map_level is stored as a string, so sorting on it compares text rather than numbers.
        /// </summary>
        [Column("map_level")]
        public string MapLevel
        {
            get; set;
        }

        [Column("unlock_map_id")]
        public int UnlockMapId
        {
            get; set;
        }

        [Column("map_type")]
        public string MapType
        {
            get; set;
        }

        [Column("boss_enemy_id")]
        public int BossEnemyId
        {
            get; set;
        }

        [Column("reward_tower_id")]
        public int RewardTowerId
        {
            get; set;
        }

        [Column("map_image")]
        public string MapImage
        {
            get; set;
        }

        [Column("order")]
        public int Order
        {
            get; set;
        }

        [Column("unlock_type")]
        public string UnlockType
        {
            get; set;
        }
    }



}
