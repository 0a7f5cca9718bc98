/*
 * Counts one player's lifetime statistics, such as retries, orb earn, use and gacha counts, kills
 * and shares, along with a few one-off flags. EnabledGameSpeed is the only member that raises
 * PropertyChanged; the rest are plain auto-properties.
 */
using System.ComponentModel;


using UnityEngine;
using MTD.Models;
using MTD.Services;
namespace MTD.Business{
public class UserStats: INotifyPropertyChanged
{
	public event PropertyChangedEventHandler PropertyChanged;

	public int UserStatsId { get; set; }
	public bool UsedCheat { get; set; }
	private bool _EnabledGameSpeed;
	public bool EnabledGameSpeed {
		get {
			return this._EnabledGameSpeed;
		}
		// Returns early on an equal value, so setting true while it is already true raises no
		// event.
		set {
			if ( _EnabledGameSpeed == value )
			{
				return;
			}
			_EnabledGameSpeed = value;
			PropertyChangedExtensions.RaisePropertyChanged(this, "EnabledGameSpeed", PropertyChanged);
		}
	}

    public int RetryCount { get; set; } // 重试次数
    public int OrbEarnCount { get;set; } // 获取精灵球次数
    public int OrbUseCount { get;set; } // 使用精灵球次数
    public int OrbGachaCount { get;set; } // 抽精灵球次数
    public int OrbGachaRareCount { get;set; }
    public int GemGachaEpicCount { get; set; } // 抽宝石次数
	public long EnemyKillCount { get; set; }// 杀怪数量
	public bool EarnFBLoginGem { get; set; } // 领取FB绑定奖励
	public int ShareFBCount { get; set; } // 分享FB次数
    public bool LogIapAB { get; set; }
    public bool SellerBundleShow { get; set; } // SellerBundle
}

}
