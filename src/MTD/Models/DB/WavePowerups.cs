using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the "wave_powerups" table: what a master challenge wave offers. ban_list holds comma separated tower ids.
    /// </summary>
    [Table("wave_powerups")]
    public class WavePowerups : IDataAccessObject
    {
        /// <summary>
        /// The ORM needs a parameterless constructor to build rows.
        /// </summary>
        public WavePowerups()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("wave_powerups_id")]
        public int WavePowerupsId
        {
            get; set;
        }

        [Column("map_id")]
        public int MapId
        {
            get; set;
        }

        [Column("wave")]
        public int Wave
        {
            get; set;
        }

        [Column("powerup")]
        public string Powerup
        {
            get; set;
        }

        [Column("wave_reward")]
        public int WaveReward
        {
            get; set;
        }

        [Column("ban_list")]
        public string BanListStr
        {
            get; set;
        }
    }
}
