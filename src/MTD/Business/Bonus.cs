/*
 * A data row for one bonus: its type, base amount and factor, wave count, duration, weight, and
 * whether it belongs only to events.
 */
namespace MTD.Business
{
    #region Class: Bonus
    public class Bonus
    {
        public Bonus()
        {
        }

        public int BonusId { get; set; }
        public string BonusType { get; set; }
        public long BaseAmount { get; set; }
        public float Factor { get; set; }
        public int WaveCount { get; set; }
        public int Duration { get; set; }
        public int Weight { get; set; }
        public bool EventOnly { get; set; }
    }
    #endregion
}
