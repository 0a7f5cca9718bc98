using System.Collections.Generic;
using System.Linq;

namespace MTD.Business
{
    #region Class: Enemy
    public class Enemy
    {
        private List<EnemySkill> _enemySkillList;

        public Enemy()
        {
        }

        public int EnemyId { get; set; }
        public int Order { get; set; }
        public string EnemyType { get; set; }
        public string Icon { get; set; }
        public string Element { get; set; }
        public string DisplayType { get; set; }

        /// <summary>
        /// The skill the enemy casts: the first skill added that is not hidden; null when it has
        /// none.
        /// </summary>
        public EnemySkill EnemySkill { get; set; }

        /// <summary>
        /// Links one enemy_skill row of this enemy; the service adds them when it builds the enemies.
        /// </summary>
        public void AddEnemySkill(EnemySkill enemySkill)
        {
            if (_enemySkillList == null)
            {
                _enemySkillList = new List<EnemySkill>();
            }
            _enemySkillList.Add(enemySkill);
            if (EnemySkill == null && !enemySkill.HiddenSkill)
            {
                EnemySkill = enemySkill;
            }
        }

        /// <summary>
        /// The hidden skills a master boss picks from in turn; empty when it has none.
        /// </summary>
        public IEnumerable<EnemySkill> GetHiddenSkill()
        {
            return _enemySkillList == null ? Enumerable.Empty<EnemySkill>() : _enemySkillList.Where(x => x.HiddenSkill);
        }
    }
    #endregion
    #region Class: EnemySkill
    public class EnemySkill
    {
        public EnemySkill()
        {
        }

        public int EnemySkillId { get; set; }
        public int EnemyId { get; set; }
        public string Icon { get; set; }
        public string EnemySkillType { get; set; }
        /// <summary>
        /// Casts per second while the enemy stands by; 0 means it does not cast then.
        /// </summary>
        public float StandbySpeed { get; set; }
        public float Speed { get; set; }
        public float Range { get; set; }
        public float Amount { get; set; }
        public float ImpactRadius { get; set; }
        public int Duration { get; set; }
        public bool HiddenSkill { get; set; }
        /// <summary>
        /// For a hidden skill, the turns it waits before it can be cast again.
        /// </summary>
        public int Weight { get; set; }

        /// <summary>
        /// The effect prefab in the effect pool, named like the towers' ("Enemy5Skill").
        /// </summary>
        public string GetSkillPrefabName()
        {
            return "Enemy" + EnemyId + "Skill";
        }
    }
    #endregion
    #region Class: EnemyText
    public class EnemyText
    {
        public EnemyText()
        {
        }

        public int EnemyTextId { get; set; }
        public int EnemyId { get; set; }
        public string EnemyTextType { get; set; }
        public string TextEN { get; set; }
        public string TextZHTW { get; set; }
        public string TextZHCN { get; set; }
        public string TextFR { get; set; }
        public string TextPTBR { get; set; }
        public string TextJP { get; set; }
        public string TextKR { get; set; }
        public string TextThai { get; set; }
        public string TextGerman { get; set; }
        public string TextSpanish { get; set; }
    }
    #endregion
}
