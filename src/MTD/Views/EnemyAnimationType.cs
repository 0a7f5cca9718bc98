namespace MTD.Views
{
    /// <summary>
    /// Enemy skill animations; the names equal the enemy skill types that play them.
    /// </summary>
    public class EnemyAnimationType
    {
        public const string Summon = "Summon";
        public const string SummonForward = "SummonForward";
        public const string DestroysVerticalRock = "DestroysVerticalRock";
        public const string FreezesVerticalTower = "FreezesVerticalTower";
        public const string StunsHorizontalTower = "StunsHorizontalTower";
    }
}
