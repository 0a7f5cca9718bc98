/*
 * Saves one bonus row: its type, the time and waves it has left, and its strength as a float.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the save table "user_bonus"; MTDSQLiteDatabaseService.Upgrade creates it.
    /// </summary>
    [Table("user_bonus")]
    public class UserBonus : IDataAccessObject
    {
        public UserBonus()
        {
        }

        /// <summary>
        /// SQLite generates the key, so several rows may share a bonus type.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        [Column("user_bonus_id")]
        public int UserBonusId
        {
            get; set;
        }

        [Column("bonus_type")]
        public string BonusType
        {
            get; set;
        }

        /// <summary>
        /// Remaining time and remaining waves are separate ints. Nothing here ties one to the other
        /// or blocks negative values.
        /// </summary>
        [Column("remain_time")]
        public int RemainTime
        {
            get; set;
        }

        [Column("remain_wave")]
        public int RemainWave
        {
            get; set;
        }

        [Column("amount")]
        public float Amount
        {
            get; set;
        }
    }
}
