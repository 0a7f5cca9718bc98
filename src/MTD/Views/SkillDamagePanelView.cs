using System;
using System.Collections;
using System.Collections.Generic;
using MTD.Business;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    /// <summary>
    /// Plays the chosen element skills on the boss one slot at a time and adds their damage to
    /// the run's total damage. The total then decides whether the boss can die.
    /// </summary>
    public class SkillDamagePanelView : BasePausePanelView
    {
        public Text SlotDamageText;
        public Text TotalDamageText;
        public float SlotDuration = 1f;

        public void Init(MapView mapView, ElementBossEnemyView elementBossEnemyView, List<int> skillIds, Action callback)
        {
            RefreshLanguage();
            StartCoroutine(Play(mapView, elementBossEnemyView, skillIds, callback));
        }

        private IEnumerator Play(MapView mapView, ElementBossEnemyView ebev, List<int> skillIds, Action callback)
        {
            long total = 0;
            foreach (int skillId in skillIds)
            {
                long damage = GetSkillDamage(skillId, ebev.Element);
                total += damage;
                mapView.PlayPlayerAnimation("SkillCast");
                SlotDamageText.text = Converters.ShortDamageNumber(damage);
                TotalDamageText.text = Converters.ShortDamageNumber(total);
                // The game is paused while the panel is up, so the slots run on real time.
                yield return new WaitForSecondsRealtime(SlotDuration);
            }

            UserService.UserData.TotalDamage += total;
            ebev.CanDie = CanBossDie();
            Close();
            callback();
        }

        /// <summary>
        /// A skill hits with the final-attack damage of its level (the ice skill has its own table),
        /// times the element match-up: the same element, an element it beats (Good) or one it
        /// loses to (Bad). Fire beats Ice, Ice beats Lightning, Lightning beats Fire.
        /// </summary>
        private long GetSkillDamage(int skillId, string bossElement)
        {
            var userPlayerSkill = UserService.GetUserPlayerSkill(skillId);
            var table = skillId == PlayerSkillId.IceDamageBuff ? UserService.IceFinalAttackDamageDictionary : UserService.FinalAttackDamageDictionary;
            long damage;
            if (userPlayerSkill == null || !table.TryGetValue(userPlayerSkill.Level, out damage))
            {
                return 0;
            }

            string element = skillId == PlayerSkillId.FireDamageBuff ? "Fire" : skillId == PlayerSkillId.IceDamageBuff ? "Ice" : "Lightning";
            string key = GeneralConfigKey.SlotsDamageMultiplierSame;
            if (element != bossElement)
            {
                bool good = (element == "Fire" && bossElement == "Ice") || (element == "Ice" && bossElement == "Lightning") || (element == "Lightning" && bossElement == "Fire");
                key = good ? GeneralConfigKey.SlotsDamageMultiplierGood : GeneralConfigKey.SlotsDamageMultiplierBad;
            }
            return (long)(damage * UserService.GetSlotDamageRatio(key));
        }

        /// <summary>
        /// The boss falls when the run's total damage reaches a rank of the map's level, the ranks
        /// the finish panel rewards; below the lowest rank it survives and the map is lost.
        /// </summary>
        private bool CanBossDie()
        {
            var map = UserService.GetMap(UserService.UserData.CurrentMapId);
            return !string.IsNullOrEmpty(UserService.GetRank(map.MapLevel, UserService.UserData.TotalDamage));
        }
    }
}
