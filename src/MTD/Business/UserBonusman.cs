/*
 * Stores one user's bonusman state and raises PropertyChanged when ActionType or AdsWatched
 * changes. Bonus and Amount change without notification.
 */
using System.ComponentModel;

namespace MTD.Business
{
    public class UserBonusman : INotifyPropertyChanged
    {
        private string _ActionType;
        /// <summary>
        /// Public, so code can assign it directly, which skips the AdsWatched setter and raises no
        /// event.
        /// </summary>
        public bool _AdsWatched;
        public UserBonusman()
        {
        }

        public int UserBonusmanId { get; set; }
        public string ActionType
        {
            get { return _ActionType; }
            set
            {
                if (_ActionType == value)
                {
                    return;
                }
                _ActionType = value;
                this.RaisePropertyChanged("ActionType", PropertyChanged);
            }
        }
        public bool AdsWatched
        {
            get { return _AdsWatched; }
            set
            {
                // Setting the current value again does nothing, so a repeated true raises no
                // second event.
                if (_AdsWatched == value)
                {
                    return;
                }
                _AdsWatched = value;
                this.RaisePropertyChanged("AdsWatched", PropertyChanged);
            }
        }
        public Bonus Bonus { get; set; }
        public long Amount { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
