/*
 * A data row that ties one event to a tower id, an enemy id and an icon name, along with the enemy
 * rate type it uses.
 */
namespace MTD.Business
{
    #region Class: Event
    public class Event
    {
        public Event()
        {
        }

        public int EventId { get; set; }
        public int TowerId { get; set; }
        public int EnemyId { get; set; }
        public string EventIcon { get; set; }
        /// <summary>
        /// Matches UltraEnemyRate.RateType.
        /// </summary>
        public int EnemyRateType { get; set; }
    }
    #endregion
}
