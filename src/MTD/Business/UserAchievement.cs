/*
 * Tracks a user's progress on one achievement and reports Amount changes through
 * INotifyPropertyChanged; the other properties change silently.
 */
using System.ComponentModel;

namespace MTD.Business
{
    #region Class: UserAchievement

    public class UserAchievement : INotifyPropertyChanged
    {
        private long _Amount;

        public UserAchievement()
        {

        }

        public int UserAchievementId { get; set; }
        public int AchievementId { get; set; }
        /// <summary>
        /// Setting an equal value raises no event. A new value is stored before the event is
        /// raised, so handlers read the updated Amount.
        /// </summary>
        public long Amount
        {
            get { return _Amount; }
            set
            {
                if (_Amount == value)
                {
                    return;
                }
                _Amount = value;
                this.RaisePropertyChanged("Amount", PropertyChanged);
            }
        }
        public Achievement Achievement { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    #endregion
}
