/*
 * Maps rows of the rank_config table, each giving a mode and ranking label a long minimum score
 * and a long power stone reward.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    [Table("rank_config")]
    public class RankConfig : IDataAccessObject
    {
        public RankConfig()
        {
        }

        /// <summary>
        /// rank_id has no AutoIncrement, so every insert must supply it.
        /// </summary>
        [PrimaryKey]
        [Column("rank_id")]
        public int RankId
        {
            get; set;
        }

        [Column("mode")]
        public string Mode
        {
            get; set;
        }

        [Column("ranking")]
        public string Ranking
        {
            get; set;
        }
        
        [Column("score_min")]
        public long ScoreMin
        {
            get; set;
        }

        [Column("reward_power_stone")]
        public long RewardPowerStone
        {
            get; set;
        }
    }
}
