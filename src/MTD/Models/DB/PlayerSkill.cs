/*
 * Maps rows of the player_skill table, giving each skill an order, an icon, a type, the wave at
 * which it unlocks and a disabled flag.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    [Table("player_skill")]
    public class PlayerSkill : IDataAccessObject
    {
        public PlayerSkill()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("player_skill_id")]
        public int PlayerSkillId
        {
            get;
            set;
        }
        [Column("order")]
        public int Order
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

        [Column("player_skill_type")]
        public string PlayerSkillType
        {
            get;
            set;
        }
        
        /// <summary>
        /// unlock_wave is a plain integer, and the mapping itself puts no bound on it.
        /// </summary>
        [Column("unlock_wave")]
        public int UnlockWave
        {
            get;
            set;
        }

        /// <summary>
        /// The mapper stores a bool as an integer, 1 for true and 0 for false.
        /// </summary>
        [Column("disabled")]
        public bool Disabled
        {
            get;
            set;
        }
    }
}
