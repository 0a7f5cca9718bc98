/*
 * Stores the player's result for one map: best wave, completion count, rewarded and played flags,
 * and the Map record. PropertyChanged is declared but none of the properties raise it.
 */
using System.ComponentModel;


using UnityEngine;
using MTD.Models;
using MTD.Services;
namespace MTD.Business{
public class UserMap: INotifyPropertyChanged
{
	public event PropertyChangedEventHandler PropertyChanged;
	public int MapId { get; set; }
	public int WaveRecord { get; set; }
	public int CompleteCount { get; set; }
	public bool Rewarded { get; set; }	
	public bool Played { get; set; }	
	public Map Map { get; set; }
}


}
