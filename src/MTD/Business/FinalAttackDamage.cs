/*
 * A data row giving the final attack's Damage for one pair of Level and IceSkillLevel.
 */
namespace MTD.Business
{
    #region Class: FinalAttackDamage
    public class FinalAttackDamage
    {
        public FinalAttackDamage()
        {
        }

        public int Level { get; set; }
        public int IceSkillLevel { get; set; }
        public long Damage { get; set; }
    }
    #endregion
}
