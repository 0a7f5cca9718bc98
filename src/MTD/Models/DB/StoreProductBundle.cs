/*
 * Maps rows of the store_product_bundle table, which attach long coin, gem and orb amounts and a
 * tower id to a store product through store_product_id.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    [Table("store_product_bundle")]
    public class StoreProductBundle : IDataAccessObject
    {
        public StoreProductBundle()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("store_product_bundle_id")]
        public int StoreProductBundleId
        {
            get;
            set;
        }

        /// <summary>
        /// store_product_id has no index, while coin_amount does, and several rows may share one
        /// product.
        /// </summary>
        [Column("store_product_id")]
        public int StoreProductId
        {
            get;
            set;
        }

        [Column("coin_amount"), Indexed]
        public long CoinAmount
        {
            get;
            set;
        }

        [Column("gem_amount")]
        public long GemAmount
        {
            get;
            set;
        }

        [Column("tower_id")]
        public int TowerId
        {
            get;
            set;
        }

        [Column("orb_amount")]
        public long OrbAmount
        {
            get;
            set;
        }
    }
}
