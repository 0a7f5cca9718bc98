/*
 * Tracks one placed obstacle's slot, health and Obstacle data. Health notifies only when its value
 * changes.
 */
using System.ComponentModel;


using UnityEngine;
using MTD.Models;
using MTD.Services;
namespace MTD.Business{
public class UserObstacle: INotifyPropertyChanged
{
	public event PropertyChangedEventHandler PropertyChanged;
	public int UserObstacleId { get; set; }

	public int Slot { get; set; }

    private int _Health;
	public int Health
	{
		get { return _Health; }
		set { if ( _Health == value ) { return; } _Health = value; PropertyChangedExtensions.RaisePropertyChanged(this, "Health", PropertyChanged); }
	}

	private bool _restoreTriggerbySkill; //技能修复障碍物时使障碍物破损
	public bool RestoreTriggerBySkill
	{
		get { return _restoreTriggerbySkill; }
		// Has no equality check, so assigning the same flag twice still raises
		// RestoreTriggerBySkill both times.
		set { _restoreTriggerbySkill = value; PropertyChangedExtensions.RaisePropertyChanged(this, "RestoreTriggerBySkill", PropertyChanged); }
	}

	public Obstacle Obstacle { get; set; }
}


}
