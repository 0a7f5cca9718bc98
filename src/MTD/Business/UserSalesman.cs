/*
 * Represents one salesman offer to the player: its SalesmanOffer, a cost and a reward amount, and
 * a string ActionType that raises PropertyChanged only when it changes. NpcActionType supplies
 * string constants for a visitor's states.
 */
using System.ComponentModel;


using UnityEngine;
using MTD.Models;
using MTD.Services;
namespace MTD.Business{
public class UserSalesman: INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    public int UserSalesmanId { get; set; } // 玩家推销id
    private string _ActionType;   // 表 game_action_type.action_type
    public string ActionType
    {
        get {return _ActionType;}
        set {if ( _ActionType == value ) { return ; } _ActionType = value; PropertyChangedExtensions.RaisePropertyChanged(this, "ActionType", PropertyChanged); }
    }
    public SalesmanOffer SalesmanOffer { get; set; }          // 表 Salesman
    public long CostAmount { get; set; }                        // 货币价值
    public long ReceiveAmount { get; set; }                     // 奖励价值

}

/// <summary>
/// These are const strings rather than an enum, so comparing them with a string field using == is
/// ordinal and case-sensitive.
/// </summary>
public class NpcActionType
{
    public const string Come = "Come";
    public const string Active = "Active";
    public const string Leave = "Leave";
    public const string LeaveSadly = "LeaveSadly";
    public const string Cooldown = "Cooldown";
}

}
