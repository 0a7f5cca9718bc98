/*
 * Describes one row of wave data read through SQLite4Unity3d: the attributes bind each property to
 * a column of the enemy_wave table, and the library builds the object through the empty
 * constructor when it reads a row. Map, wave and enemy id each get their own index, so a query
 * that filters on any one of them can use an index.
 */
using Melsatra.Data;
using SQLite4Unity3d;

namespace MTD.Models.DB
{
    /// <summary>
    /// Maps this class to the "enemy_wave" table: one enemy's stats, action and drops in one wave of a map.
    /// </summary>
    [Table("enemy_wave")]
    public class EnemyWave : IDataAccessObject
    {
        /// <summary>
        /// Kept public and parameterless because sqlite-net needs to create each row object this
        /// way before it fills in the properties.
        /// </summary>
        public EnemyWave()
        {
        }

        /// <summary>
        /// AutoIncrement lets SQLite pick the key when a row is inserted. Nothing here makes map,
        /// wave and enemy unique together, so duplicate rows are possible.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        [Column("enemy_wave_id")]
        public int EnemyWaveId
        {
            get; set;
        }

        [Column("map_id"), Indexed]
        public int MapId
        {
            get; set;
        }

        [Column("wave"), Indexed]
        public int Wave
        {
            get; set;
        }

        [Column("enemy_id"), Indexed]
        public int EnemyId
        {
            get; set;
        }

        [Column("enemy_type")]
        public string EnemyType
        {
            get; set;
        }

        [Column("hero_action_type")]
        public string HeroActionType
        {
            get; set;
        }

        [Column("health")]
        public long Health
        {
            get; set;
        }

        [Column("defence")]
        public float Defence
        {
            get; set;
        }

        [Column("speed")]
        public float Speed
        {
            get; set;
        }

        [Column("attack")]
        public long Attack
        {
            get; set;
        }

        [Column("coin")]
        public long Coin
        {
            get; set;
        }

        [Column("orb_drop_chance")]
        public float OrbDropChance
        {
            get; set;
        }

        [Column("gem_drop_chance")]
        public float GemDropChance
        {
            get; set;
        }

        [Column("power_stone_drop")]
        public int PowerStoneDrop
        {
            get; set;
        }

        [Column("evo_gem_drop")]
        public int EvoGemDrop
        {
            get; set;
        }

        [Column("master_coin")]
        public long MasterCoin
        {
            get; set;
        }

        [Column("summon_weight")]
        public int SummonWeight
        {
            get; set;
        }
    }
}
