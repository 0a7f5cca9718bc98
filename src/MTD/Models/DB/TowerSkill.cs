/*
 * Holds one tower_skill row as mapped by SQLite4Unity3d, with the skill's range, speed, radius,
 * multiplier, amount and duration read as floats.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the "tower_skill" table. One row per tower, so the tower id is the key.
    /// </summary>
    [Table("tower_skill")]
    public class TowerSkill : IDataAccessObject
    {
        public TowerSkill()
        {
        }

        /// <summary>
        /// There is no AutoIncrement, so the caller must set the tower id before inserting.
        /// Inserting a second object with an id that is already stored breaks the primary key
        /// constraint, and an id left at 0 is stored as 0.
        /// </summary>
        [PrimaryKey]
        [Column("tower_id")]
        public int TowerId
        {
            get; set;
        }

        [Column("tower_skill_type")]
        public string TowerSkillType
        {
            get; set;
        }

        [Column("aoe_type")]
        public string AOEType
        {
            get; set;
        }

        [Column("range")]
        public float Range
        {
            get; set;
        }

        [Column("speed")]
        public float Speed
        {
            get; set;
        }

        [Column("impact_radius")]
        public float ImpactRadius
        {
            get; set;
        }

        [Column("attack_multiplier")]
        public float AttackMultiplier
        {
            get; set;
        }

        [Column("amount")]
        public float Amount
        {
            get; set;
        }

        [Column("duration")]
        public float Duration
        {
            get; set;
        }

        [Column("icon")]
        public string Icon
        {
            get; set;
        }

        /// <summary>
        /// Element is stored as text, so any string, null included, is accepted.
        /// </summary>
        [Column("element")]
        public string Element
        {
            get; set;
        }
    }
}
