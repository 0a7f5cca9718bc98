/*
 * Links one enemy id to its Enemy record, together with the player's unlocked and new flags. The
 * two flags raise PropertyChanged only when their value actually changes, while EnemyId and Enemy
 * raise nothing.
 */
using System.ComponentModel;


using UnityEngine;
using MTD.Models;
using MTD.Services;
namespace MTD.Business{
public class UserEnemy: INotifyPropertyChanged
{
	public event PropertyChangedEventHandler PropertyChanged;
	public int EnemyId { get; set; }
	private bool _IsUnlocked;
	public bool IsUnlocked	// 当前关卡地图遇到此类型的敌人过就解锁了
	{
		get {return _IsUnlocked; }
		set {if ( _IsUnlocked == value ) { return ; } _IsUnlocked = value; PropertyChangedExtensions.RaisePropertyChanged(this, "IsUnlocked", PropertyChanged); }
	}
	private bool _IsNew;
	public bool IsNew   // 是新出现的"还在图图中出现"的敌人
	{
		get {return _IsNew; }
		set {if ( _IsNew == value ) { return ; } _IsNew = value; PropertyChangedExtensions.RaisePropertyChanged(this, "IsNew", PropertyChanged); }
	}

	public Enemy Enemy { get; set; }

}


}
