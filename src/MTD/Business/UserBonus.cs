/*
 * Holds one user bonus and notifies listeners when BonusType, RemainTime, RemainWave or Amount
 * changes. Each setter returns early on an equal value, so only real changes raise
 * PropertyChanged, and always after the field is updated. UserBonusId and LastUpdateTime are plain
 * properties and never notify.
 */
using System.ComponentModel;

namespace MTD.Business
{
    public class UserBonus : INotifyPropertyChanged
    {
        private string _BonusType;
        private int _RemainTime;
        private int _RemainWave;
        private float _Amount;
        public UserBonus()
        {
        }
        public int UserBonusId { get; set; }
        public string BonusType
        {
            get { return _BonusType; }
            set
            {
                // Strings compare by value here, so assigning equal text from another string
                // instance raises nothing.
                if (_BonusType == value)
                {
                    return;
                }
                this._BonusType = value;
                this.RaisePropertyChanged("BonusType", PropertyChanged);
            }
        }
        public int RemainTime
        {
            get { return _RemainTime; }
            set
            {
                if (_RemainTime == value)
                {
                    return;
                }
                this._RemainTime = value;
                this.RaisePropertyChanged("RemainTime", PropertyChanged);
            }
        }
        public int RemainWave
        {
            get { return _RemainWave; }
            set
            {
                if (_RemainWave == value)
                {
                    return;
                }
                this._RemainWave = value;
                this.RaisePropertyChanged("RemainWave", PropertyChanged);
            }
        }
        public float Amount
        {
            get { return _Amount; }
            set
            {
                // Exact float comparison: any difference, however small, counts as a change and
                // raises the event.
                if (_Amount == value)
                {
                    return;
                }
                _Amount = value;
                this.RaisePropertyChanged("Amount", PropertyChanged);
            }
        }
        public float LastUpdateTime { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
    }


}
