/*
 * Plain data records for per-map waves: a user's progress on a wave, a wave's configuration, and a
 * wave's powerup, reward and banned tower ids. UserWave raises a change notification only when
 * CompleteCount takes a new value. WavePowerups rebuilds its ban list from a comma-separated
 * string on every read. Powerup only holds four string constants.
 */
using SQLite4Unity3d;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.ComponentModel;
using MTD.Business;

namespace MTD.Business
{
    public class UserWave : INotifyPropertyChanged
    {
        public UserWave ()
        {
        }
            
        public event PropertyChangedEventHandler PropertyChanged;

        public int UserWaveId {get; set;}

        public int MapId {get; set;}

        public int Wave {get; set;}

        long _CompleteCount;
        public long CompleteCount {
            get { return _CompleteCount; }
            set
            {
                // Assigning the same count again returns here, so listeners are told only about
                // real changes.
                if (_CompleteCount == value) return;

                _CompleteCount = value;
                PropertyChangedExtensions.RaisePropertyChanged(this, "CompleteCount", PropertyChanged);
            }
        }

        public int HeroEnemyCollectCount { get; set; }
        public int SpecialEnemyCollectCount { get; set; }
    }

    public class WaveConfig
    {
        public WaveConfig ()
        {
        }

        public int WaveConfigId {get; set;}

        public int MapId {get; set;}

        public int Wave {get; set;}

        public bool SalesmanAppear {get; set;}

        public string EnemySequence {get; set;}

        public long FirstClearEarnOrb {get; set;}
    }

    public class WavePowerups
    {
        public WavePowerups ()
        {
        }

        public int WavePowerupsId {get; set;}

        public int MapId {get; set;}

        public int Wave {get; set;}

        public string Powerup {get; set;}

        public int WaveReward {get; set;}

        public string BanListStr { get; set; }

        private List<int> _banList;
        public List<int> BanList
        {
            get
            {
                // A new list is built on each read, so edits to a returned list are lost on the
                // next read; changing BanListStr is what changes the result.
                _banList = new List<int>();
                if(!string.IsNullOrEmpty(BanListStr))
                { 
                    // For example "3,0,x,-2,7" gives five entries and yields [3, 7].
                    var strInts = BanListStr.Split(',');
                    foreach(var strInt in strInts)
                    {
                        int towerId = 0;
                        // An entry that fails to parse leaves towerId at 0 and is dropped by the
                        // check below.
                        int.TryParse(strInt, out towerId);

                        // Zero and negative ids are dropped along with unparsable entries.
                        if(towerId > 0)
                        {
                            _banList.Add(towerId);
                        }
                    }
                }

                return _banList;
            }
        }
    }

    public class Powerup
    {
        public const string Bonus = "Bonus";
        public const string Tower = "Tower";
        public const string VideoBonus = "VideoBonus";
        public const string None = "None";
    }
}
