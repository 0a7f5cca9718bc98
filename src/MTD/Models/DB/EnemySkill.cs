/*
 * Maps rows of the enemy_skill table, where each row ties one skill to an enemy through enemy_id.
 * It also stores the skill's tuning numbers: standby speed, speed, range, amount, impact radius,
 * an integer duration, a hidden flag and a weight. Several rows can share one enemy_id, since only
 * enemy_skill_id is a key.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    [Table("enemy_skill")]
    public class EnemySkill : IDataAccessObject
    {
        public EnemySkill()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("enemy_skill_id")]
        public int EnemySkillId
        {
            get;
            set;
        }
        /// <summary>
        /// Unlike the same column in enemy_text, enemy_id has no index here, so SQLite scans the
        /// table when filtering on it.
        /// </summary>
        [Column("enemy_id")]
        public int EnemyId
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

        [Column("enemy_skill_type")]
        public string EnemySkillType
        {
            get;
            set;
        }

        [Column("standby_speed")]
        public float StandbySpeed
        {
            get;
            set;
        }

        [Column("speed")]
        public float Speed
        {
            get;
            set;
        }
        [Column("range")]
        public float Range
        {
            get;
            set;
        }
        [Column("amount")]
        public float Amount
        {
            get;
            set;
        }
        [Column("impact_radius")]
        public float ImpactRadius
        {
            get;
            set;
        }
        [Column("duration")]
        public int Duration
        {
            get;
            set;
        }
        [Column("hidden_skill")]
        public bool HiddenSkill
        {
            get;
            set;
        }
        [Column("weight")]
        public int Weight
        {
            get;
            set;
        }
    }
}
