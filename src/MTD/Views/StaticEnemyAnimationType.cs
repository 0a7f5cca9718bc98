/*
 * Adds the animation names for the static standby enemy's spell, summons and frozen attack to
 * those of EnemyAnimationType.
 */
namespace MTD.Views
{
    public class StaticEnemyAnimationType: EnemyAnimationType
    {
        public const string CastSpell = "CastSpell";
        public const string SummonElementi = "SummonElementi";
        public const string SummonElementus = "SummonElementus";
        public const string AttackFrozen = "AttackFrozen";
    }
}
