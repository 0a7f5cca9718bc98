/*
 * Records a player's progress on one named tutorial step: its name, a required step name, a string
 * ActionType and a Recorded flag. Only ActionType raises PropertyChanged, and only when it
 * changes. TutorialActionType and Tutorial hold string constants for those states and step names,
 * grouped by the wave 1, wave 2, wave 3 and skill-upgrade sequences.
 */
using System.ComponentModel;


using UnityEngine;
using MTD.Models;
using MTD.Services;
namespace MTD.Business{
public class UserTutorial: INotifyPropertyChanged
{
	public event PropertyChangedEventHandler PropertyChanged;
	public int UserTutorialId { get; set; }
	public string TutorialName { get; set; }
	public string RequireTutorialName { get; set; }
	private string _ActionType;
	public string ActionType
	{// 表/game_action_type.action_type
		get { return _ActionType; }
		// Strings are compared by value with ==, so setting Started while it is already Started
		// raises nothing.
		set { if ( _ActionType == value ) { return; } _ActionType = value; PropertyChangedExtensions.RaisePropertyChanged(this, "ActionType", PropertyChanged); }
	}

	/// <summary>
	/// This is a plain flag with no event, so changing it alone notifies no listener.
	/// </summary>
	public bool Recorded { get; set; }
}

/// <summary>
/// These are kept as strings rather than an enum, so comparisons with the ActionType field are
/// ordinal and case-sensitive.
/// </summary>
public class TutorialActionType  // Tutorial表中的ActionType字段
{
	public const string None = "None";
	public const string Started = "Started";
	public const string Finished = "Finished";
}

/// <summary>
/// Each constant's value equals its identifier, so a stored name string matches the constant with
/// the same name exactly. The step names stay unique across all four groups.
/// </summary>
public class Tutorial  // Tutorial表中的TutorialName字段
{
    // wave1 引导中的tutorial
    public const string Wave1Bubble = "Wave1Bubble";  // 气泡引导
    public const string Wave1LightBulb = "Wave1LightBulb";  // 灯泡引导
    public const string Wave1RestoreObstacle = "Wave1RestoreObstacle";  // 恢复障碍物引导(免费的那个)
    public const string Wave1OrbBubble = "Wave1OrbBubble";  // 气泡引导
    public const string Wave1OrbButton = "Wave1OrbButton";  // Orb引导
    public const string Wave1Gacha = "Wave1Gacha";  // 抽卡引导
    public const string Wave1OpenEdit = "Wave1OpenEdit";  // 打开编辑界面引导
    public const string Wave1SelectTowerSlot = "Wave1SelectTowerSlot";  // 选择塔槽界面引导
    public const string Wave1AssignTower = "Wave1AssignTower";  // 安置塔引导
    public const string Wave1CloseEdit = "Wave1CloseEdit";  // 关闭编辑界面引导
    public const string Wave1LikeBubble = "Wave1LikeBubble";  // 点赞气泡引导（wave2 tutorial finished 之后才会出现）

    // wave2 引导中的tutorial
    public const string Wave2Bubble = "Wave2Bubble";  // 气泡引导
    public const string Wave2LightBulb = "Wave2LightBulb";  // 灯泡引导
    public const string Wave2UpgradeBubble = "Wave2UpgradeBubble";  // 升级气泡引导
    public const string Wave2OpenEdit = "Wave2OpenEdit";  // 打开编辑界面引导
    public const string Wave2UpgradeButton = "Wave2UpgradeButton";  // 升级按钮引导
    public const string Wave2CloseEdit = "Wave2CloseEdit";  // 关闭编辑界面引导
    public const string Wave2LikeBubble = "Wave2LikeBubble";  // 点赞气泡引导
    public const string Wave2ExclamationBubble = "Wave2ExclamationBubble";  // 感叹气泡引导
    public const string Wave2SkillLightBulb = "Wave2SkillLightBulb";  // 技能灯泡引导
    public const string Wave2SkillBubble = "Wave2SkillBubble";  // 技能气泡引导
    public const string Wave2SkillButton = "Wave2SkillButton";  // 拖动技能按钮引导
    public const string Wave2SkillCast = "Wave2SkillCast";  // 技能释放引导

    // wave3 引导中的tutorial
    public const string Wave3Bubble = "Wave3Bubble";  // 气泡引导
    public const string Wave3LightBulb = "Wave3LightBulb";  // 灯泡引导
    public const string Wave3OrbBubble = "Wave3OrbBubble";  // 气泡引导
    public const string Wave3OrbButton = "Wave3OrbButton";  // Orb引导
    public const string Wave3Gacha = "Wave3Gacha";  // 抽卡引导
    public const string Wave3OpenEdit = "Wave3OpenEdit";  // 打开编辑界面引导
    public const string Wave3SelectTowerSlot = "Wave3SelectTowerSlot";  // 选择塔槽界面引导
    public const string Wave3AssignTower = "Wave3AssignTower";  // 安置塔引导
    public const string Wave3CloseEdit = "Wave3CloseEdit";  // 关闭编辑界面引导
    public const string Wave3LikeBubble = "Wave3LikeBubble";  // 点赞气泡引导

    // skilltest 引导中的tutorial
    public const string UpgradeSkillCoinBubble = "UpgradeSkillCoinBubble";  // 技能强化的金币气泡
    public const string UpgradeSkillLightBulb = "UpgradeSkillLightBulb";  // 技能强化灯泡
    public const string UpgradeSkillBubble = "UpgradeSkillBubble";  // 技能强化气泡
    public const string UpgradeSkillOpenMenu = "UpgradeSkillOpenMenu";  // 技能强化打开菜单
    public const string UpgradeSkillButton = "UpgradeSkillButton";  // 技能强化按钮
    public const string UpgradeSkillCloseMenu = "UpgradeSkillCloseMenu";  // 技能强化关闭菜单
    public const string UpgradeSkillLikeBubble = "UpgradeSkillLikeBubble";  // 技能强化点赞气泡（免费引导）
}

}
