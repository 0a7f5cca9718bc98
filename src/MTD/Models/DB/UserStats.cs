/*
 * Holds the player's running counters and one-off flags as columns of one table with a generated
 * key. This class sets no rules between its columns.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the save table "user_stats"; MTDSQLiteDatabaseService.Upgrade creates it.
    /// </summary>
    [Table("user_stats")]
    public class UserStats : IDataAccessObject
    {
        public UserStats()
        {
        }

        /// <summary>
        /// SQLite assigns the id on insert rather than the caller.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        [Column("user_stats_id")]
        public int UserStatsId
        {
            get; set;
        }

        /// <summary>
        /// Each bool column is stored as an integer 0 or 1 and reads back as false when it is 0.
        /// </summary>
        [Column("used_cheat")]
        public bool UsedCheat
        {
            get; set;
        }

        [Column("enabled_game_speed")]
        public bool EnabledGameSpeed
        {
            get; set;
        }

        [Column("retry_count")]
        public int RetryCount
        {
            get; set;
        }

        [Column("orb_earn_count")]
        public int OrbEarnCount
        {
            get; set;
        }

        [Column("orb_use_count")]
        public int OrbUseCount
        {
            get; set;
        }

        [Column("orb_gacha_count")]
        public int OrbGachaCount
        {
            get; set;
        }

        [Column("orb_gacha_rare_count")]
        public int OrbGachaRareCount
        {
            get; set;
        }

        [Column("gem_gacha_epic_count")]
        public int GemGachaEpicCount
        {
            get; set;
        }

        /// <summary>
        /// EnemyKillCount is the only long counter here, giving it a 64-bit range where every other
        /// count is a 32-bit int.
        /// </summary>
        [Column("enemy_kill_count")]
        public long EnemyKillCount
        {
            get; set;
        }

        [Column("earn_fb_login_gem")]
        public bool EarnFBLoginGem
        {
            get; set;
        }

        [Column("share_fb_count")]
        public int ShareFBCount
        {
            get; set;
        }

        /// <summary>
        /// Column names such as log_iap_ab differ from the property names, so raw SQL against this
        /// table must use the column names.
        /// </summary>
        [Column("log_iap_ab")]
        public bool LogIapAB
        {
            get; set;
        }

        [Column("seller_bundle_show")]
        public bool SellerBundleShow
        {
            get; set;
        }
    }
}
