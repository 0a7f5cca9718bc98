
/*
 * Plain holder of a friend-invite count and state number, plus its FriendInvite record; nothing
 * notifies.
 */
using UnityEngine;
using MTD.Models;
using MTD.Services;
namespace MTD.Business{
// 玩家好友邀请{描述好友状态}
public class UserFriendInvite
{
	public int InviteAmount { get; set; }   // 表/user_friend_invite.inviteamount 玩家邀请数量
	public int State { get; set; } // 状态
	public FriendInvite FriendInvite { get; set; }    //表(多功能表)
}

}
