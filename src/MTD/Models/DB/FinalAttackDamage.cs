/*
 * Maps rows of the final_attack_damage table, giving a long damage value and an ice skill level
 * for each level.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    [Table("final_attack_damage")]
    public class FinalAttackDamage : IDataAccessObject
    {
        public FinalAttackDamage()
        {
        }

        /// <summary>
        /// level alone is the key and has no AutoIncrement, so there is at most one row per level.
        /// </summary>
        [PrimaryKey]
        [Column("level")]
        public int Level
        {
            get;
            set;
        }

        [Column("ice_skill_level")]
        public int IceSkillLevel
        {
            get;
            set;
        }
        
        [Column("damage")]
        public long Damage
        {
            get;
            set;
        }
    }
}
