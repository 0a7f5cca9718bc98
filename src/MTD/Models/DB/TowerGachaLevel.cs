/*
 * Rows of tower_gacha_level load into these objects through the column attributes. Rarity and
 * level each have their own index, and the surrogate key does not link the two.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the "tower_gacha_level" table: per rarity and gacha level, the pieces needed and the multipliers.
    /// </summary>
    [Table("tower_gacha_level")]
    public class TowerGachaLevel : IDataAccessObject
    {
        public TowerGachaLevel()
        {
        }

        /// <summary>
        /// Only this generated id is unique, so the table accepts two rows with the same rarity and
        /// level.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        [Column("tower_gacha_level_id")]
        public int TowerGachaLevelId
        {
            get; set;
        }

        /// <summary>
        /// Rarity is a free string with no foreign key, so a value that matches no tower is still
        /// stored.
        /// </summary>
        [Column("rarity"), Indexed]
        public string Rarity
        {
            get; set;
        }

        [Column("level"), Indexed]
        public int Level
        {
            get; set;
        }

        [Column("piece_count")]
        public int PieceCount
        {
            get; set;
        }

        [Column("normal_multiplier")]
        public float NormalMultiplier
        {
            get; set;
        }

        [Column("buff_multiplier")]
        public float BuffMultiplier
        {
            get; set;
        }

        [Column("special_multiplier")]
        public float SpecialMultiplier
        {
            get; set;
        }
    }
}
