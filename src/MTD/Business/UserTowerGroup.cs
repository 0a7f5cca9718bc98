/*
 * Groups the towers of one evolution line, keyed by evolution level, and presents the tower at the
 * group's EvolutionLevel as if it were the group itself. Most read-only properties forward to that
 * current tower and fall back to 0, false or String.Empty when no tower is registered at that
 * level. Ultra currency and its art come from the level-1 tower instead. AddTowerGroup must supply
 * the TowerGroup definition before HaveEvolution, IsEvolveTower or Evolution are used. Evolution
 * moves the group up one level, carries the old tower's progress across, and saves both records.
 */
using System.ComponentModel;
using System;
using System.Collections.Generic;


using UnityEngine;
using MTD.Models;
using MTD.Services;
namespace MTD.Business{
public class UserTowerGroup: INotifyPropertyChanged, ITowerGroup
{
    public event PropertyChangedEventHandler PropertyChanged;
    public int TowerGroupId { get; set; } // towergroup.id
    private int _evolutionLevel;
    public int EvolutionLevel  // 等级
    {
        get {return _evolutionLevel;}
        set {if (_evolutionLevel == value) {return;} _evolutionLevel = value; PropertyChangedExtensions.RaisePropertyChanged(this, "EvolutionLevel", PropertyChanged);}
    }

    /// <summary>
    /// This definition record supplies MaxEvolutionLevel and stays null until AddTowerGroup runs.
    /// </summary>
    private TowerGroup _towerGroup;

    Dictionary<int, UserTower> _userTowerDictionary;
    /// <summary>
    /// The dictionary is created on first access, so lookups on a group with no towers added return
    /// null instead of dereferencing a null dictionary.
    /// </summary>
    private Dictionary<int, UserTower> UserTowerDictionary
    {
        get
        {
            if (_userTowerDictionary == null)
            {
                _userTowerDictionary = new Dictionary<int, UserTower>();
            }
            return _userTowerDictionary;
        }
    }

    public void AddTowerGroup(TowerGroup tg)
    {
        _towerGroup = tg;
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException if that evolution level is already registered. The
    /// handler checks CurrentUserTower when each event fires, so after Evolution only the newly
    /// current tower's Level and ExtraLevel changes reach the group's listeners.
    /// </summary>
    public void AddUserTower(int evolutionLevel, UserTower ut)
    {
        UserTowerDictionary.Add(evolutionLevel, ut);
        // The group's Level and ExtraLevel are its current tower's, so their changes are the group's.
        ut.PropertyChanged += (sender, e) => { if (ut == CurrentUserTower && (e.PropertyName == "Level" || e.PropertyName == "ExtraLevel")) { PropertyChangedExtensions.RaisePropertyChanged(this, e.PropertyName, PropertyChanged); } };
    }

    public string Rarity 
    {
        get
        {
            UserTower userTower = CurrentUserTower;
            if (null != userTower)
            {
                return userTower.Tower.Rarity;
            }
            return String.Empty;
        }
    }
        
    /// <summary>
    /// Looked up again on every read from EvolutionLevel, so it switches as soon as EvolutionLevel
    /// changes. It is null when no tower is stored for that level.
    /// </summary>
    public UserTower CurrentUserTower //玩家现在操作的对象
    {
        get
        {
            return GetUserTowerByEvolutionLevel(EvolutionLevel);
        }
    }

    public UserTower GetUserTowerByEvolutionLevel(int level)
    {
        if (UserTowerDictionary.ContainsKey(level))
        {
            return UserTowerDictionary[level];
        }
        return null;
    }

    public string BlockGachaType // 强化块图片
    {
        get
        {
            UserTower userTower = CurrentUserTower;
            if (null != userTower)
            {
                return userTower.Tower.BlockGachaType;
            }
            return String.Empty;
        }
    }

    /// <summary>
    /// The getter falls back to false. The setter writes through to the current tower, which raises
    /// its own IsNew event, and then raises IsNew on the group. Both steps are skipped when the
    /// value already matches.
    /// </summary>
    public bool IsNew
    {
        get
        {
            UserTower userTower = CurrentUserTower;
            if (null != userTower)
            {
                return userTower.IsNew;
            }
            return false;
        }
        set
        {
            UserTower userTower = CurrentUserTower;
            if (userTower.IsNew == value)
            {
                return;
            }
            userTower.IsNew = value;
            PropertyChangedExtensions.RaisePropertyChanged(this, "IsNew", PropertyChanged);
        }
    }
    // 抽中塔在当前的抽取等级
    public int GachaLevel
    {
        get
        {
            UserTower userTower = CurrentUserTower;
            if (null != userTower)
            {
                return userTower.GachaLevel;
            }
            return 0;
        }
    }

    /// <summary>
    /// True only when the current tower has a non-null NextTowerGachaLevel row.
    /// </summary>
    public bool HasNextGachaLevel
    {
        get
        {
            UserTower userTower = CurrentUserTower;
            if (null != userTower)
            {
                return null != userTower.NextTowerGachaLevel;
            }
            return false;
        }
    }

    // 抽中塔在当前的等级
    public int TotalLevel
    {
        get
        {
            UserTower userTower = CurrentUserTower;
            if (null != userTower)
            {
                return userTower.TotalLevel;
            }
            return 0;
        }
    }

    // 抽中塔在当前的碎片数量
    public int CurrentPieceCount
    {
        get
        {
            UserTower userTower = CurrentUserTower;
            if (null != userTower)
            {
                return userTower.PieceCount;
            }
            return 0;
        }
    }

    // 抽中塔在下一抽取等级的碎片数量
    public int NextPieceCount
    {
        // Returns 0 when no tower is current and also when NextTowerGachaLevel is null, so callers
        // cannot tell those two cases apart from the number alone.
        get
        {
            UserTower userTower = CurrentUserTower;
            if (null != userTower && HasNextGachaLevel)
            {
                return userTower.NextTowerGachaLevel.PieceCount;
            }
            return 0;
        }
    }

    // 抽中塔在当前是否已拥有
    public bool IsOwned { get{ return GachaLevel > 0; } }

    // 抽中塔在当前的ultra碎片数量
    public int UltraCurrency
    {
        get
        {
            UserTower userTower = GetUserTowerByEvolutionLevel(1); // 只有进化阶段塔才有ultra碎片，且柜枪的ultra碎片在group上表示
            if (null != userTower)
            {
                return userTower.UltraCurrency;
            }
            return 0;
        }
        // Writes to the level-1 tower, saves it with UserTowerDao.Save, and then raises
        // UltraCurrency on the group. An unchanged value skips both the save and the event.
        set
        {
            UserTower userTower = GetUserTowerByEvolutionLevel(1);
            if (userTower.UltraCurrency == value)
            {
                return;
            }
            userTower.UltraCurrency = value;
            UserTowerDao.Save(userTower);
            PropertyChangedExtensions.RaisePropertyChanged(this, "UltraCurrency", PropertyChanged);
        }
    }

    public string UltraStoneSpriteName // ultra碎片图片
    {
        get
        {
            UserTower userTower = GetUserTowerByEvolutionLevel(1);
            if (null != userTower)
            {
                return userTower.Tower.UltraStoneSpriteName;
            }
            return String.Empty;
        }
    }

    public Color UltraGlowColor // ultra碎片颜色
    {
        get
        {
            UserTower userTower = GetUserTowerByEvolutionLevel(1);
            if (null != userTower)
            {
                return userTower.Tower.UltraGlowColor;
            }
            // With no level-1 tower, the glow falls back to white with zero alpha, which is fully
            // transparent.
            return new Color(1f, 1f, 1f, 0);
        }
    }
        
    public int TowerId
    {
        get
        {
            UserTower userTower = CurrentUserTower;
            if (null != userTower)
            {
                return userTower.TowerId;
            }
            return 0;
        }
    }

    public int Level
    {
        get
        {
            UserTower userTower = CurrentUserTower;
            if (null != userTower)
            {
                return userTower.Level;
            }
            return 0;
        }
    }


    public int ExtraLevel
    {
        get
        {
            UserTower userTower = CurrentUserTower;
            if (null != userTower)
            {
                return userTower.ExtraLevel;
            }
            return 0;
        }
    }

    public bool IsEpiphany
    {
        get
        {
            UserTower userTower = CurrentUserTower;
            if (null != userTower)
            {
                return userTower.ExtraLevel > 0; // logic同UserTower的IsEpiphany
            }
            return false;
        }
    }

    public string GachaLevelBonusType
    {
        get
        {
            UserTower userTower = CurrentUserTower;
            if (null != userTower)
            {
                return userTower.Tower.GachaLevelBonusType;
            }
            return String.Empty;
        }
    }
        
    /// <summary>
    /// True while EvolutionLevel is below the definition's MaxEvolutionLevel; for example, level 2
    /// of a maximum 3 is true, and level 3 of 3 is false.
    /// </summary>
    public bool HaveEvolution
    {
        get
        {
            return EvolutionLevel < _towerGroup.MaxEvolutionLevel;
        }
    }

    public bool IsEvolveTower
    {
        get { return _towerGroup.MaxEvolutionLevel > 1; }
    }

    public int NextEvolutionStoneRequire
    {
        get
        {
            UserTower userTower = CurrentUserTower;
            if (null != userTower)
            {
                return userTower.Tower.EvolutionCost;
            }
            return 0;
        }
    }

    /// <summary>
    /// Falls back to true when no tower is current, unlike the other flags here, which default to
    /// false.
    /// </summary>
    public bool IgnorePowerStone // 宠物强化碎片消耗忽略标志
    {
        get
        {
            UserTower userTower = CurrentUserTower;
            if (null != userTower)
            {
                return userTower.Tower.IgnorePowerStone;
            }
            return true;
        }
    }

    /// <summary>
    /// Does nothing at the last evolution level. Otherwise EvolutionLevel goes up by one, for
    /// example from 1 to 2, which changes CurrentUserTower. If a different tower is now current, it
    /// receives the old tower's gacha level, ultra currency, pieces, Level and ExtraLevel, and is
    /// saved. The group is saved in either case, which persists the new EvolutionLevel.
    /// </summary>
    public void Evolution() // 进化
    {
        if (HaveEvolution)
        {
            UserTower oldUserTower = CurrentUserTower;
            EvolutionLevel++;
            if (oldUserTower != CurrentUserTower)
            {
                CurrentUserTower.GachaLevel = oldUserTower.GachaLevel;
                CurrentUserTower.UltraCurrency = oldUserTower.UltraCurrency;
                CurrentUserTower.PieceCount = oldUserTower.PieceCount;
                // The new tower is already current at this point, so these Level and ExtraLevel
                // assignments are forwarded as group events by the handler added in AddUserTower.
                CurrentUserTower.Level = oldUserTower.Level;
                CurrentUserTower.ExtraLevel = oldUserTower.ExtraLevel;
                UserTowerDao.Save(CurrentUserTower);
            }
            UserTowerGroupDao.Save(this);
        }
    }
}

}
