/*
 * Holds one skill the player has, with its PlayerSkillId, level, unlock flag, string ActionType,
 * and the current and next PlayerSkillUpgrade rows. Level, ActionType and IsUnlocked raise
 * PropertyChanged only when their value changes. IsActiveSkill decides from PlayerSkillId alone
 * whether the skill is active.
 */
using System.ComponentModel;


using UnityEngine;
using MTD.Models;
using MTD.Services;
namespace MTD.Business{
public class UserPlayerSkill: INotifyPropertyChanged
{
	public event PropertyChangedEventHandler PropertyChanged;
	public int UserPlayerSkillId { get; set; }

	public int PlayerSkillId { get; set; }
	private int _Level;
	public int Level
	{
		get { return _Level; }
		set { if ( _Level == value ) { return; } _Level = value; PropertyChangedExtensions.RaisePropertyChanged(this, "Level", PropertyChanged); }
	}

	public float LastUpdateTime { get; set; }

	private string _ActionType;	// 表/game_action_type.action_type
	public string ActionType
	{
		get { return _ActionType; }
		set { if ( _ActionType == value ) { return; } _ActionType = value; PropertyChangedExtensions.RaisePropertyChanged(this, "ActionType", PropertyChanged); }
	}

	public PlayerSkill PlayerSkill { get; set; }

	/// <summary>
	/// These upgrade rows are separate properties and are not recalculated when Level changes, so
	/// whoever changes Level must also set them.
	/// </summary>
	public PlayerSkillUpgrade CurrentPlayerSkillUpgrade { get; set; }
	public PlayerSkillUpgrade NextPlayerSkillUpgrade { get; set; }
	private bool _IsUnlocked;
	public bool IsUnlocked
	{
		get { return _IsUnlocked; }
		set { if ( _IsUnlocked == value ) { return; } _IsUnlocked = value; PropertyChangedExtensions.RaisePropertyChanged(this, "IsUnlocked", PropertyChanged); }
	}

	/// <summary>
	/// Returns true only for the six ids listed: the three Master area skills and their three plain
	/// counterparts. Any other id returns false. Level and IsUnlocked are not consulted.
	/// </summary>
	public bool IsActiveSkill()
	{
        switch ( this.PlayerSkillId )
        {
            case Business.PlayerSkillId.MasterAOEDamage:
            case Business.PlayerSkillId.MasterAOEFreeze:
            case Business.PlayerSkillId.MasterAOEIgnoreDefence:
            case Business.PlayerSkillId.AOEDamage:
            case Business.PlayerSkillId.AOEFreeze:
            case Business.PlayerSkillId.AOEIgnoreDefence:
                return true;
            default:
                return false;
        }
	}

	/// <summary>
	/// Shows only the skill id; for example, id 4 gives "[UserPlayerSkill: PlayerSkillId=4]".
	/// </summary>
	public override string ToString ()
	{
		return string.Format ("[UserPlayerSkill: PlayerSkillId={0}]", PlayerSkillId);
	}
}

}
