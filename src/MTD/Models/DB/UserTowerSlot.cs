/*
 * Maps each tower slot row, under a generated key, to the tower id placed in it and whether the
 * slot is unlocked.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the save table "user_tower_slot"; MTDSQLiteDatabaseService.Upgrade creates it.
    /// </summary>
    [Table("user_tower_slot")]
    public class UserTowerSlot : IDataAccessObject
    {
        public UserTowerSlot()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("user_tower_slot_id")]
        public int UserTowerSlotId
        {
            get; set;
        }

        /// <summary>
        /// Slot is indexed but is neither unique nor the key, so finding a slot means querying by
        /// this column.
        /// </summary>
        [Indexed]
        [Column("slot")]
        public int Slot
        {
            get; set;
        }

        [Column("tower_id")]
        public int TowerId
        {
            get; set;
        }

        [Column("unlocked")]
        public bool Unlocked
        {
            get; set;
        }
    }
}
