/*
 * Maps rows of the initial_config table, which hold integer starting amounts of coin, gem and orb.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    [Table("initial_config")]
    public class InitialConfig : IDataAccessObject
    {
        public InitialConfig()
        {
        }

        /// <summary>
        /// SQLite assigns this id on insert, and nothing in the mapping limits the table to a
        /// single row.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        [Column("initial_config_id")]
        public int InitialConfigId
        {
            get; set;
        }

        [Column("initial_coin")]
        public int InitialCoin
        {
            get; set;
        }

        [Column("initial_gem")]
        public int InitialGem
        {
            get; set;
        }

        [Column("initial_orb")]
        public int InitialOrb
        {
            get; set;
        }
    }
}
