/*
 * Maps rows of the friend_invite table, pairing an invite amount with a reward type and a reward
 * amount.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    [Table("friend_invite")]
    public class FriendInvite : IDataAccessObject
    {
        public FriendInvite()
        {
        }

        /// <summary>
        /// The invite amount itself is the key, so each amount has at most one reward row.
        /// </summary>
        [PrimaryKey]
        [Column("invite_amount")]
        public int InviteAmount
        {
            get; set;
        }

        [Column("reward_type")]
        public string RewardType
        {
            get; set;
        }

        [Column("reward_amount")]
        public int RewardAmount
        {
            get; set;
        }
    }
}
