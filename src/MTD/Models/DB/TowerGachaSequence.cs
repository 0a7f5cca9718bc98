using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the "tower_gacha_sequence" table: the tower a summon gives at a fixed summon count.
    /// </summary>
    [Table("tower_gacha_sequence")]
    public class TowerGachaSequence : IDataAccessObject
    {
        /// <summary>
        /// The ORM needs a parameterless constructor to build rows.
        /// </summary>
        public TowerGachaSequence()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("tower_gacha_sequence_id")]
        public int TowerGachaSequenceId
        {
            get; set;
        }

        [Column("sequence")]
        public int Sequence
        {
            get; set;
        }

        [Column("tower_id")]
        public int TowerId
        {
            get; set;
        }
    }
}
