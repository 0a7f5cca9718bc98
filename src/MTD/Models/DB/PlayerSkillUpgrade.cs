/*
 * Maps rows of the player_skill_upgrade table, each describing one level of a player skill. A row
 * holds the currency type and long amount to pay, a float amount, radius and duration, and an
 * integer cooldown time. Rows link to player_skill through player_skill_id.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    [Table("player_skill_upgrade")]
    public class PlayerSkillUpgrade : IDataAccessObject
    {
        public PlayerSkillUpgrade()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("player_skill_upgrade_id")]
        public int PlayerSkillUpgradeId
        {
            get;
            set;
        }

        /// <summary>
        /// player_skill_id and level are indexed separately and neither is unique, so nothing stops
        /// two rows for the same skill and level.
        /// </summary>
        [Column("player_skill_id"), Indexed]
        public int PlayerSkillId
        {
            get;
            set;
        }

        [Column("level"), Indexed]
        public int Level
        {
            get;
            set;
        }

        [Column("upgrade_currency_type")]
        public string UpgradeCurrencyType
        {
            get;
            set;
        }

        [Column("upgrade_currency_amount")]
        public long UpgradeCurrencyAmount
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

        [Column("radius")]
        public float Radius
        {
            get;
            set;
        }
        [Column("duration")]
        public float Duration
        {
            get;
            set;
        }

        [Column("cooldown_time")]
        public int CooldownTime
        {
            get;
            set;
        }
    }
}
