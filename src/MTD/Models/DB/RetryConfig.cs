/*
 * Maps rows of the retry_config table, giving the gem cost for each retry count.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    [Table("retry_config")]
    public class RetryConfig : IDataAccessObject
    {
        public RetryConfig()
        {
        }

        /// <summary>
        /// The retry count itself serves as the auto-incremented key.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        [Column("retry_count")]
        public int RetryCount
        {
            get; set;
        }

        [Column("gem_cost")]
        public int GemCost
        {
            get; set;
        }
    }
}
