/*
 * Tracks one store bundle offer for the player: its StoreProduct, a RemainTime countdown and a
 * Purchased flag. RemainTime and Purchased raise PropertyChanged only when their value changes,
 * while ActiveCountdown and LastUpdateTime raise nothing.
 */
using System.ComponentModel;


using UnityEngine;
using MTD.Models;
using MTD.Services;
namespace MTD.Business{
public class UserStoreProductBundle: INotifyPropertyChanged
{
	public event PropertyChangedEventHandler PropertyChanged;

	public int UserStoreProductBundleId { get; set; }

	public int StoreProductId { get; set; }

	private int _RemainTime;
	public int RemainTime
	{
		get { return _RemainTime; }
		set { if ( _RemainTime == value ) { return; } _RemainTime = value; PropertyChangedExtensions.RaisePropertyChanged(this, "RemainTime", PropertyChanged); }
	}
	private bool _Purchased;
	public bool Purchased
	{
		get { return _Purchased; }
		set { if ( _Purchased == value ) { return; } _Purchased = value; PropertyChangedExtensions.RaisePropertyChanged(this, "Purchased", PropertyChanged);  }
	}
	/// <summary>
	/// This float timestamp is kept beside RemainTime, and nothing here advances either of them
	/// automatically.
	/// </summary>
	public float LastUpdateTime { get; set; }

	public StoreProduct StoreProduct { get; set; }
	public bool ActiveCountdown { get; set; }
}

}
