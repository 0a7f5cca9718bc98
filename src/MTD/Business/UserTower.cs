/*
 * Holds one tower's player state: levels, gacha level, pieces, ultra currency, and the upgrade and
 * gacha rows for the current and next steps. Most counters raise PropertyChanged only on change.
 * TotalLevel, IsOwned, IsEpiphany and BuffValue are computed on each read. A private master-mode
 * flag, set through SetInMasterMode, switches the Correct* properties between the normal and
 * master upgrade sets.
 */
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;


using UnityEngine;
using MTD.Models;
using MTD.Services;
namespace MTD.Business{
//玩家塔基本数据
    
public class UserTower: INotifyPropertyChanged
{
	public event PropertyChangedEventHandler PropertyChanged;
	public int TowerId { get; set; }

    private int _Level;
    public int Level
    {
        get { return _Level; }
        set { if ( _Level == value ) { return ;} _Level = value; PropertyChangedExtensions.RaisePropertyChanged(this, "Level", PropertyChanged); }
    }

    private int _extraLevel;
    public int ExtraLevel
    {
        get { return _extraLevel; }
        set { if ( _extraLevel == value ) { return ; } _extraLevel = value; PropertyChangedExtensions.RaisePropertyChanged(this, "ExtraLevel", PropertyChanged); }
    }
    /// <summary>
    /// The sum has no change event of its own; for example, Level 5 and ExtraLevel 2 give 7.
    /// Listeners watch Level and ExtraLevel instead.
    /// </summary>
    public int TotalLevel { get{return ExtraLevel + Level;} }

    /// <summary>
    /// Starts true, so a new tower can be selected until CanSelect is set to false.
    /// </summary>
    private bool _canSelect = true;

    private int _GachaLevel;
    public int GachaLevel
    {
        get { return _GachaLevel; }
        set { if ( _GachaLevel == value ) { return ;} _GachaLevel = value; PropertyChangedExtensions.RaisePropertyChanged(this, "GachaLevel", PropertyChanged); }
    }

    private int _PieceCount;
    public int PieceCount
    {
        get { return _PieceCount; }
        set { if ( _PieceCount == value ) { return ; } _PieceCount = value; PropertyChangedExtensions.RaisePropertyChanged(this, "PieceCount", PropertyChanged); }
    }

    private bool _IsNew;
    public bool IsNew
    {
        get { return _IsNew; }
        set { if ( _IsNew == value ) { return ; } _IsNew = value; PropertyChangedExtensions.RaisePropertyChanged(this, "IsNew", PropertyChanged); }
    }
    /// <summary>
    /// A tower counts as owned only when its gacha level is above zero, so GachaLevel 0 reads as
    /// not owned whatever its PieceCount.
    /// </summary>
    public bool IsOwned { get{ return GachaLevel > 0; } }

    private int _ultraCurrency;
	public int UltraCurrency
    {
        get{ return _ultraCurrency; }
        set { if ( _ultraCurrency == value ) { return ; } _ultraCurrency = value; PropertyChangedExtensions.RaisePropertyChanged(this, "UltraCurrency", PropertyChanged); }
    }

	public Tower Tower { get; set; } //表(塔介绍表)

	TowerUpgrade _CurrentTowerUpgrade;
    /// <summary>
    /// Setting the current upgrade raises no PropertyChanged, unlike NextTowerUpgrade.
    /// </summary>
    public TowerUpgrade CurrentTowerUpgrade { get{ return _CurrentTowerUpgrade; } set{ _CurrentTowerUpgrade = value; } }

	TowerUpgrade _NextTowerUpgrade;
    public TowerUpgrade NextTowerUpgrade { get{ return _NextTowerUpgrade; } set{ _NextTowerUpgrade = value; PropertyChangedExtensions.RaisePropertyChanged(this, "NextTowerUpgrade", PropertyChanged); } }

    public TowerSkill TowerSkill { get; set; }  // 表(塔技能表)

    public TowerGachaLevel CurrentTowerGachaLevel { get; set; }

    public TowerGachaLevel NextTowerGachaLevel { get; set; }

    public bool TowerBuffActive { get; set; } // 塔是否受塔增益影响

    /// <summary>
    /// Multiplies three values: the skill's AttackMultiplier, the Buff of the mode-correct current
    /// upgrade, and the current gacha level's BuffMultiplier. For example, 2 times 1.5 times 1.2
    /// gives 3.6. TowerSkill, the chosen upgrade and CurrentTowerGachaLevel must all be set before
    /// this is read.
    /// </summary>
    public float BuffValue
    {
        get {
            return TowerSkill.AttackMultiplier * CorrectCurrentTowerUpgrade.Buff * CurrentTowerGachaLevel.BuffMultiplier;
        }
    }

    public bool IsEpiphany { get{ return ExtraLevel > 0;} }

    public bool CanSelect 
    {
        get{ return _canSelect;}
        set{ _canSelect = value;}
    }

    //--- Master 之塔系数据迁移

    private int _masterLevel;
	public int MasterLevel
	{
		get { return _masterLevel; }
		set { if ( _masterLevel == value ) { return; } _masterLevel = value; PropertyChangedExtensions.RaisePropertyChanged(this, "MasterLevel", PropertyChanged); }
	}

	public TowerUpgrade CurrentMasterTowerUpgrade { get; set; }
    TowerUpgrade _nextMasterTowerUpgrade;
    public TowerUpgrade NextMasterTowerUpgrade { get { return _nextMasterTowerUpgrade; } set { _nextMasterTowerUpgrade = value; } }
    bool _inMasterMode;
    /// <summary>
    /// This is the only writer of the master flag, which starts false. It raises no event, so
    /// values bound to the Correct* properties are not refreshed by this call alone.
    /// </summary>
    public void SetInMasterMode(bool inMasterMode)
    {
        _inMasterMode = inMasterMode;
    }
    public TowerUpgrade CorrectCurrentTowerUpgrade{ get { return _inMasterMode ? CurrentMasterTowerUpgrade : CurrentTowerUpgrade;}}
    public TowerUpgrade CorrectNextTowerUpgrade{ get { return _inMasterMode ? NextMasterTowerUpgrade : NextTowerUpgrade;}}
    /// <summary>
    /// In master mode this returns MasterLevel; otherwise it returns Level plus ExtraLevel, for
    /// example 5 + 2 = 7.
    /// </summary>
    public int CorrectLevel{ get { return _inMasterMode ? MasterLevel : TotalLevel;}}

    // ---
	public static IComparer<UserTower> DescendingSort()
	{
		return new UserTowerDescendingSort();
	}

}


public class UserTowerDescendingSort : IComparer<UserTower>  // Sorter
{  
	/// <summary>
	/// Orders by Tower.TowerId with lower ids first; for example, ids 3 and 7 compare as -1, so 3
	/// sorts before 7. Both towers and their Tower records must be non-null.
	/// </summary>
	public int Compare(UserTower userTower1, UserTower userTower2)  
	{  
		if (userTower1.Tower.TowerId < userTower2.Tower.TowerId)  
		{  
			return -1;  
		}  
		if (userTower1.Tower.TowerId > userTower2.Tower.TowerId)  
		{  
			return 1;  
		}  
		return 0;  
	}  
}  

}
