/*
 * Maps rows of the store_product table, each describing one product. A product has a display
 * order, name, description and icon, and a product type with a duration, a float amount and a
 * factor. It also has a flag type, a sku and a bonus sku, a purchase type with a float cost, a
 * bundle duration, value and discount, and a disable flag. Rows in store_product_bundle carry a
 * store_product_id that matches this key.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    [Table("store_product")]
    public class StoreProduct : IDataAccessObject
    {
        public StoreProduct()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("store_product_id")]
        public int StoreProductId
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

        [Column("name")]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// product_type is the only indexed column in this table.
        /// </summary>
        [Column("product_type"), Indexed]
        public string ProductType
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

        [Column("amount")]
        public float Amount
        {
            get;
            set;
        }

        [Column("factor")]
        public float Factor
        {
            get;
            set;
        }

        [Column("flag_type")]
        public string FlagType
        {
            get;
            set;
        }

        [Column("description")]
        public string Description
        {
            get;
            set;
        }

        [Column("sku")]
        public string Sku
        {
            get;
            set;
        }

        [Column("purchase_type")]
        public string PurchaseType
        {
            get;
            set;
        }

        /// <summary>
        /// purchase_cost is a float, so some exact decimal prices cannot be represented exactly.
        /// </summary>
        [Column("purchase_cost")]
        public float PurchaseCost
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

        [Column("bundle_duration")]
        public int BundleDuration
        {
            get;
            set;
        }

        /// <summary>
        /// bundle_value and bundle_discount are strings, so any arithmetic on them has to parse
        /// them first.
        /// </summary>
        [Column("bundle_value")]
        public string BundleValue
        {
            get;
            set;
        }

        [Column("bundle_discount")]
        public string BundleDiscount
        {
            get;
            set;
        }

        [Column("disable")]
        public bool Disable
        {
            get;
            set;
        }

        [Column("bonus_sku")]
        public string BonusSku
        {
            get;
            set;
        }
    }
}
