/*
 * Records the player's store product bundles, one row under a generated key each, looked up by the
 * indexed store product id. Each row holds an int remaining time and a purchased flag.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the save table "user_store_product_bundle"; MTDSQLiteDatabaseService.Upgrade creates it.
    /// </summary>
    [Table("user_store_product_bundle")]
    public class UserStoreProductBundle : IDataAccessObject
    {
        public UserStoreProductBundle()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("user_store_product_bundle_id")]
        public int UserStoreProductBundleId
        {
            get; set;
        }

        /// <summary>
        /// The index is not unique, so the table itself allows several rows for one product id.
        /// </summary>
        [Indexed]
        [Column("store_product_id")]
        public int StoreProductId
        {
            get; set;
        }

        [Column("remain_time")]
        public int RemainTime
        {
            get; set;
        }

        [Column("purchased")]
        public bool Purchased
        {
            get; set;
        }
    }
}
