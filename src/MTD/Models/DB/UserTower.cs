/*
 * Saves the player's state for each tower in one row keyed by the tower id: three level columns, a
 * piece count, a new flag and an ultra currency count.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the save table "user_tower"; MTDSQLiteDatabaseService.Upgrade creates it.
    /// </summary>
    [Table("user_tower")]
    public class UserTower : IDataAccessObject
    {
        public UserTower()
        {
        }

        /// <summary>
        /// The caller supplies the tower id, so the key allows at most one row per tower.
        /// </summary>
        [PrimaryKey]
        [Column("tower_id")]
        public int TowerId
        {
            get; set;
        }

        [Column("level")]
        public int Level
        {
            get; set;
        }

        /// <summary>
        /// Level, ExtraLevel and GachaLevel are independent columns, and this class neither
        /// combines nor bounds them.
        /// </summary>
        [Column("extra_level")]
        public int ExtraLevel
        {
            get; set;
        }

        [Column("gacha_level")]
        public int GachaLevel
        {
            get; set;
        }

        [Column("piece_count")]
        public int PieceCount
        {
            get; set;
        }

        [Column("is_new")]
        public bool IsNew
        {
            get; set;
        }

        [Column("ultra_currency")]
        public int UltraCurrency
        {
            get; set;
        }
    }
}
