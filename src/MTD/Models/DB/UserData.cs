/*
 * Holds the saved player state in one user_data row: progress on the map, every currency balance,
 * timers, flags, launch and sign-out times, and running totals. SQLite4Unity3d fills it through
 * the empty constructor and the column attributes.
 */
using System;
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the save table "user_data"; MTDSQLiteDatabaseService.Upgrade creates it.
    /// </summary>
    [Table("user_data")]
    public class UserData : IDataAccessObject
    {
        public UserData()
        {
        }

        /// <summary>
        /// On insert SQLite picks the id and sqlite-net writes it back into this property. A fresh
        /// object holds 0 until then.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        [Column("user_id")]
        public int UserId
        {
            get; set;
        }

        [Column("current_map_id")]
        public int CurrentMapId
        {
            get; set;
        }

        [Column("current_wave")]
        public int CurrentWave
        {
            get; set;
        }

        /// <summary>
        /// Currency balances are 64-bit, so counts above an int's 2,147,483,647 still fit.
        /// </summary>
        [Column("user_coin")]
        public long UserCoin
        {
            get; set;
        }

        [Column("user_gem")]
        public long UserGem
        {
            get; set;
        }

        [Column("user_orb")]
        public long UserOrb
        {
            get; set;
        }

        [Column("user_power_stone")]
        public long UserPowerStone
        {
            get; set;
        }

        [Column("user_evolution_stone")]
        public long UserEvolutionStone
        {
            get; set;
        }

        [Column("user_evolution_stone_new")]
        public long UserEvolutionStoneNew
        {
            get; set;
        }

        [Column("user_master_coin")]
        public long UserMasterCoin
        {
            get; set;
        }

        [Column("action_type")]
        public string ActionType
        {
            get; set;
        }

        [Column("free_retry_remain_time")]
        public int FreeRetryRemainTime
        {
            get; set;
        }

        [Column("next_bonusman_wave")]
        public int NextBonusmanWave
        {
            get; set;
        }

        [Column("retry_count")]
        public int RetryCount
        {
            get; set;
        }

        /// <summary>
        /// A new object starts with this set to false, and sqlite-net saves bool columns as the
        /// integers 0 or 1.
        /// </summary>
        [Column("inited")]
        public bool Inited
        {
            get; set;
        }

        /// <summary>
        /// Until it is set, this and the other DateTime fields hold DateTime.MinValue, the default
        /// for a new object.
        /// </summary>
        [Column("launch_time")]
        public DateTime LaunchTime
        {
            get; set;
        }

        /// <summary>
        /// Strings such as this one start as null on a new object.
        /// </summary>
        [Column("launch_version")]
        public string LaunchVersion
        {
            get; set;
        }

        /// <summary>
        /// Game time is a float, so very large totals lose precision in their smallest digits.
        /// </summary>
        [Column("game_time")]
        public float GameTime
        {
            get; set;
        }

        [Column("sign_out_time")]
        public DateTime SignOutTime
        {
            get; set;
        }

        [Column("last_fb_share")]
        public DateTime LastFBShare
        {
            get; set;
        }

        [Column("element_normal_max_damage")]
        public long ElementNormalMaxDamage
        {
            get; set;
        }

        [Column("element_hard_max_damage")]
        public long ElementHardMaxDamage
        {
            get; set;
        }

        /// <summary>
        /// Energy is an int, unlike the 64-bit currency balances, and its countdown is kept
        /// separately in EnergyRemainTime.
        /// </summary>
        [Column("user_energy")]
        public int UserEnergy
        {
            get; set;
        }

        [Column("energy_remain_time")]
        public int EnergyRemainTime
        {
            get; set;
        }

        [Column("enable_auto")]
        public bool EnableAuto
        {
            get; set;
        }

        [Column("has_achievement_reward")]
        public bool HasAchievementReward
        {
            get; set;
        }

        /// <summary>
        /// A new object holds a skill id of 0 until one is set.
        /// </summary>
        [Column("selected_player_skill_id")]
        public int SelectedPlayerSkillId
        {
            get; set;
        }

        /// <summary>
        /// Total damage is 64-bit, like the two per-element maxima above it.
        /// </summary>
        [Column("total_damage")]
        public long TotalDamage
        {
            get; set;
        }

        [Column("invite_reward_count")]
        public int InviteRewardCount
        {
            get; set;
        }

        [Column("evo_gem_loot")]
        public int EvoGemLoot
        {
            get; set;
        }

        [Column("master_challenge_result")]
        public string MasterChallengeResult
        {
            get; set;
        }

        /// <summary>
        /// These two temp fields are stored like any other column, so their values survive a save
        /// and reload.
        /// </summary>
        [Column("temp_evo_gem_loot_for_wave")]
        public int TempEvoGemLootForWave
        {
            get; set;
        }

        [Column("temp_master_coin_for_wave")]
        public long TempMasterCoinForWave
        {
            get; set;
        }
    }
}
