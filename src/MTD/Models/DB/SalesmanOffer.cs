/*
 * Maps rows of the salesman_offer table. Each offer has an offer type, a coin conversion rate, a
 * long minimum and maximum coin cost, a weight and an event-only flag.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    [Table("salesman_offer")]
    public class SalesmanOffer : IDataAccessObject
    {
        public SalesmanOffer()
        {
        }

        [PrimaryKey, AutoIncrement]
        [Column("salesman_offer_id")]
        public int SalesmanOfferId
        {
            get;
            set;
        }

        [Column("offer_type")]
        public string OfferType
        {
            get;
            set;
        }

        /// <summary>
        /// The Column string, not the property name, is what must match the table's column.
        /// </summary>
        [Column("coin_converesion_rate")]
        public int CoinConversionRate
        {
            get;
            set;
        }

        /// <summary>
        /// Nothing in this mapping keeps the minimum cost at or below the maximum.
        /// </summary>
        [Column("min_coin_cost")]
        public long MinCoinCost
        {
            get; set;
        }

        [Column("max_coin_cost")]
        public long MaxCoinCost
        {
            get; set;
        }

        [Column("weight")]
        public int Weight
        {
            get;
            set;
        }

        [Column("event_only")]
        public bool EventOnly
        {
            get; set;
        }
    }
}
