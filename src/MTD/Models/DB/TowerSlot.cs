using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the "tower_slot" table. UnlockOrder 0 means the slot is open from the start.
    /// </summary>
    [Table("tower_slot")]
    public class TowerSlot : IDataAccessObject
    {
        /// <summary>
        /// The ORM needs a parameterless constructor to build rows.
        /// </summary>
        public TowerSlot()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("tower_slot_id")]
        public int TowerSlotId
        {
            get; set;
        }

        [Column("slot"), Indexed]
        public int Slot
        {
            get; set;
        }

        [Column("unlock_order")]
        public int UnlockOrder
        {
            get; set;
        }
    }
}
