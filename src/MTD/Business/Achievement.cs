/*
 * A plain data row for one achievement: its id and type, the target Amount, the currency type and
 * amount of its reward, and an icon name.
 */
namespace MTD.Business
{
    #region Class: Achievement
    public class Achievement
    {
        public Achievement()
        {
        }

        public int AchievementId { get; set; }
        public string AchievementType { get; set; }
        /// <summary>
        /// The target the user's count must reach.
        /// </summary>
        public long Amount { get; set; }
        public string RewardCurrencyType { get; set; }
        public int RewardCurrencyAmount { get; set; }
        public string Icon { get; set; }
    }
    #endregion
}
