using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the save table "user_friend_invite"; MTDSQLiteDatabaseService.Upgrade creates it.
    /// </summary>
    [Table("user_friend_invite")]
    public class UserFriendInvite : IDataAccessObject
    {
        /// <summary>
        /// The ORM needs a parameterless constructor to build rows.
        /// </summary>
        public UserFriendInvite()
        {
        }

        [PrimaryKey]
        [Column("invite_amount")]
        public int InviteAmount
        {
            get; set;
        }

        [Column("state")]
        public int State
        {
            get; set;
        }
    }
}
