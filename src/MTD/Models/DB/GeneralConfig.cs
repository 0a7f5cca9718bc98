/*
 * Maps rows of the general_config table, which store named float settings as key and value pairs.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    [Table("general_config")]
    public class GeneralConfig : IDataAccessObject
    {
        public GeneralConfig()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("general_config_id")]
        public int GeneralConfigId
        {
            get; set;
        }

        /// <summary>
        /// key has no unique constraint, so two rows may carry the same key.
        /// </summary>
        [Column("key")]
        public string Key
        {
            get; set;
        }

        [Column("value")]
        public float Value
        {
            get; set;
        }
    }
}
