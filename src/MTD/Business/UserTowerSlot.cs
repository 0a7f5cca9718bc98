/*
 * Represents one tower slot and the tower group placed in it, keeping a copy of that group's
 * current tower id in TowerId, which raises PropertyChanged on change. AssignTowerGroup places a
 * group and refreshes that copy in one call.
 */
using System.ComponentModel;
using System.Collections.Generic;


using UnityEngine;
using MTD.Models;
using MTD.Services;
namespace MTD.Business{
public class UserTowerSlot: INotifyPropertyChanged
{
	public event PropertyChangedEventHandler PropertyChanged;

	public int UserTowerSlotId { get; set; }

	public int Slot { get; set; }

	private int _TowerId;

	public int TowerId
	{
		get { return _TowerId; }
		set { if ( _TowerId == value ) { return; } _TowerId = value; PropertyChangedExtensions.RaisePropertyChanged(this, "TowerId", PropertyChanged); }
	}

	private bool _Unlocked;
	public bool Unlocked
	{
		get { return _Unlocked; }
		set { if ( _Unlocked == value ) { return; } _Unlocked = value; PropertyChangedExtensions.RaisePropertyChanged(this, "Unlocked", PropertyChanged); }
	}

	public TowerSlot TowerSlot { get; set; }
	public UserTowerGroup UserTowerGroup { get; set; }
    public List<UserTowerGroup> BuffTowerList { get; set; }

    /// <summary>
    /// Sets TowerId to 0 for an empty slot, otherwise to the group's current tower id. Because the
    /// id is a copy, this must be called again after the group evolves for TowerId to follow.
    /// </summary>
    public void UpdateTowerId()
    {
        if ( UserTowerGroup == null )
        {
            this.TowerId = 0;
        } else
        {
            this.TowerId = UserTowerGroup.CurrentUserTower.TowerId;
        }
    }
    
    public void AssignTowerGroup( UserTowerGroup utg )
    {
        UserTowerGroup = utg;
        UpdateTowerId();
    }
}

}
