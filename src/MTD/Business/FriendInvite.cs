namespace MTD.Business
{
    #region Class: FriendInvite
    public class FriendInvite
    {
        public FriendInvite()
        {
        }

        public int InviteAmount { get; set; }
        /// <summary>
        /// Lower case: "tower" (RewardAmount is then a tower id), "coin", "gem" or "orb".
        /// </summary>
        public string RewardType { get; set; }
        public int RewardAmount { get; set; }
    }
    #endregion
}
