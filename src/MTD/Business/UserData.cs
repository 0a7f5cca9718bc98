/*
 * Holds one player's progress, currencies, timers and per-run counters as a single property bag.
 * Properties a view may display raise PropertyChanged through
 * PropertyChangedExtensions.RaisePropertyChanged with a property name string. The currency,
 * energy, countdown, reward and damage setters return early on an unchanged value, so no event
 * fires. CurrentMapId, CurrentWave, ActionType and SelectedPlayerSkill raise on every assignment.
 * Plain auto-properties such as RetryCount, GameTime and the dates raise nothing. TotalDamage can
 * be copied into TempTotalDamage and read back later.
 */
using System.ComponentModel;
using System;


using UnityEngine;
using MTD.Models;
using MTD.Services;
namespace MTD.Business{
// 玩家基础数据

public class UserData: INotifyPropertyChanged
{
	/// <summary>
	/// One event is shared by every notifying property, and subscribers tell changes apart by the
	/// PropertyName string passed with it. Renaming a property therefore means changing its string
	/// literal too.
	/// </summary>
	public event PropertyChangedEventHandler PropertyChanged;
	public int UserId { get; set; }          // 表/user_data.id

    private int _CurrentMapId;
	public int CurrentMapId
	{
		get { return _CurrentMapId; }
		// This setter has no equality check, so it raises an event even when the same map id is
		// assigned again.
		set { _CurrentMapId = value; PropertyChangedExtensions.RaisePropertyChanged(this, "CurrentMapId", PropertyChanged); }
	}

    private int _CurrentWave;
	public int CurrentWave  // 当前地图的"当前波数"
	{
		get { return _CurrentWave; }
		set { _CurrentWave = value; PropertyChangedExtensions.RaisePropertyChanged(this, "CurrentWave", PropertyChanged); }
	}

    private long _UserCoin;
    public long UserCoin
    {
        get {return _UserCoin; }
        // Returns before assigning when the value is unchanged, so setting 100 while 100 is held
        // raises no event. The other long currency setters below follow the same rule.
        set {if ( _UserCoin == value ) {return; } _UserCoin = value; PropertyChangedExtensions.RaisePropertyChanged(this, "UserCoin", PropertyChanged); }
    }

    private long _UserGem;
    public long UserGem
    {
        get {return _UserGem; }
        set {if ( _UserGem == value ) {return; } _UserGem = value; PropertyChangedExtensions.RaisePropertyChanged(this, "UserGem", PropertyChanged); }
    }

    private long _UserOrb;
    public long UserOrb
    {
        get {return _UserOrb; }
        set {if ( _UserOrb == value ) {return; } _UserOrb = value; PropertyChangedExtensions.RaisePropertyChanged(this, "UserOrb", PropertyChanged); }
    }

    private long _UserPowerStone;
    public long UserPowerStone
    {
        get {return _UserPowerStone; }
        set {if ( _UserPowerStone == value ) {return; } _UserPowerStone = value; PropertyChangedExtensions.RaisePropertyChanged(this, "UserPowerStone", PropertyChanged); }
    }

    private long _UserEvolutionStone;
    public long UserEvolutionStone
    {
        get {return _UserEvolutionStone; }
        set {if ( _UserEvolutionStone == value ) {return; } _UserEvolutionStone = value; PropertyChangedExtensions.RaisePropertyChanged(this, "UserEvolutionStone", PropertyChanged); }
    }

    private long _userMasterCoin;
    public long UserMasterCoin
    {
        get { return _userMasterCoin; }
        set {if ( _userMasterCoin == value ) {return; } _userMasterCoin = value; PropertyChangedExtensions.RaisePropertyChanged(this, "UserMasterCoin", PropertyChanged); }
    }

    private string _ActionType; // 表/game_action_type.action_type
	public string ActionType
	{
		get { return _ActionType; }
		// Raises on every set, including when the same state string is assigned twice, unlike the
		// player skill and tutorial ActionType setters, which skip equal values.
		set { _ActionType = value; PropertyChangedExtensions.RaisePropertyChanged(this, "ActionType", PropertyChanged); }
	}

    private int _FreeRetryRemainTime;
	public int FreeRetryRemainTime // 免费重试倒数
	{
		get { return _FreeRetryRemainTime; }
		// Notifies only on a real change, so a timer that writes the same remaining count each
		// tick raises nothing until the count moves.
		set { if ( _FreeRetryRemainTime == value ) { return; } _FreeRetryRemainTime = value; PropertyChangedExtensions.RaisePropertyChanged(this, "FreeRetryRemainTime", PropertyChanged); }
	}
	public int NextBonusmanWave { get; set; }	// 下次遇到奖励魔人的波数

    /// <summary>
    /// This is a plain auto-property with no event, so changing it updates no bound view by itself.
    /// </summary>
    public int RetryCount { get; set; } // 当前地图波数的重试次数 完成重置

	public bool Inited { get; set; }   // 表/user_data.inited // 是否已经是初始化开始 （引导结束）

	public DateTime LaunchTime { get; set; }  // 表/DateTime
	public string LaunchVersion { get; set; }   // 表/user_data.launch_version
	public float GameTime { get; set; }
	public DateTime SignOutTime { get; set; } // 表/DateTime

	public DateTime LastFBShare { get; set; } // 表/DateTime

	public long ElementNormalMaxDamage { get; set; }
	public long ElementHardMaxDamage { get; set; }

	private int _userEnergy;
	public int UserEnergy //用户能量数
	{
		get { return _userEnergy; }
		set { if ( _userEnergy == value ) { return;} _userEnergy = value; PropertyChangedExtensions.RaisePropertyChanged(this, "UserEnergy", PropertyChanged); }
	}

	private int _energyRemainTime;
	public int EnergyRemainTime
	{	//Energy倒数计时
		get {return _energyRemainTime;}
		// Returns early on an equal value, so re-writing 30 while 30 is held raises no
		// EnergyRemainTime event.
		set {if (_energyRemainTime == value) {return;} _energyRemainTime = value; PropertyChangedExtensions.RaisePropertyChanged(this, "EnergyRemainTime", PropertyChanged);}
	}
	/// <summary>
	/// This float timestamp is stored beside the energy values, but nothing here updates it
	/// automatically.
	/// </summary>
	public float EnergyLastUpdateTime { get; set; }

	public float LastUpdateTime  { get; set; }
	public bool EnableAuto  { get; set; }   // 表/user_data.enable_auto

	private bool _HasAchievementReward;
	public bool HasAchievementReward
	{
		get { return _HasAchievementReward; }
		set {  if ( _HasAchievementReward == value ) { return;} _HasAchievementReward = value; PropertyChangedExtensions.RaisePropertyChanged(this, "HasAchievementReward", PropertyChanged); }
	}

	private UserPlayerSkill _SelectedPlayerSkill;
	public UserPlayerSkill SelectedPlayerSkill // 如果没有技能选择的话 返回null
	{
		get { return _SelectedPlayerSkill; }
		// Raises on every assignment, including setting null again when no skill is selected.
		set {_SelectedPlayerSkill = value; PropertyChangedExtensions.RaisePropertyChanged(this, "SelectedPlayerSkill", PropertyChanged);
		}
    } // 表/user_data.selectedplayerskillid

    private long _totalDamage;
	public long TotalDamage //伤害统计
	{
		get { return _totalDamage; }
		// Returns early on an equal total, so adding zero damage and writing the same sum back
		// raises no event.
		set {
                if ( _totalDamage == value )
                {
                    return;
                }
                _totalDamage = value;
                PropertyChangedExtensions.RaisePropertyChanged(this, "TotalDamage", PropertyChanged);
            }
	}

    /// <summary>
    /// The setter is private, so AssignTempTotalDamage is the only writer, and it raises no
    /// PropertyChanged.
    /// </summary>
    public long TempTotalDamage { get;private set; }  //暂时存储伤害统计值 通关挑战失败回档用
	/// <summary>
	/// Takes a snapshot of the current TotalDamage. For example, if TotalDamage is 5000 when this
	/// is called and later grows to 5800, TempTotalDamage stays 5000 until this is called again.
	/// </summary>
	public void AssignTempTotalDamage()
	{
		TempTotalDamage = TotalDamage;
	}

    public int InviteRewardCount { get; set; }  // 可获取红龙蛋奖励次数

	public int EvoGemLoot { get;set; }

	/// <summary>
	/// This is a plain string with no change event.
	/// </summary>
	public string MasterChallengeResult { get; set; }
	public int TempEvoGemLootForWave { get; set; }
	private long _tempMasterCoinForWave;
	public long TempMasterCoinForWave
	{
		get { return _tempMasterCoinForWave; }
		set { if ( _tempMasterCoinForWave == value ) { return;} _tempMasterCoinForWave = value; PropertyChangedExtensions.RaisePropertyChanged(this, "UserMasterCoin", PropertyChanged); }
    }  //通关挑战暂存得到的勇士币
}

}
