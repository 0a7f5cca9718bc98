/*
 * Builds a text list of the player's skills that may appear in the panel, sorted by their Order.
 * Each line shows a skill's name and then one of three things: its unlock wave, its per-use cost,
 * or its level with the next upgrade cost. A skill button looks the skill up and asks UserService
 * to use or upgrade it, or opens the currency store when the cost cannot be paid. After a use or
 * upgrade, the click advances the upgrade-skill tutorial if it is running and rebuilds the list so
 * the new level and cost show.
 */
using System.Linq;
using System.Text;
using MTD.Business;
using UnityEngine.UI;

namespace MTD.Views
{
    /// <summary>
    /// Player skill tab: the skills shown in the panel with their level and next cost. A skill
    /// button passes its id to upgrade it, or, for a use-only skill, to use it.
    /// </summary>
    public class PlayerSkillPanelView : BaseTogglePanelView
    {
        /// <summary>
        /// Holds the whole skill list as one text, one line per skill, and is rewritten in full on
        /// every rebuild.
        /// </summary>
        public Text SkillListText;

        public void Init()
        {
            // Texts are refreshed before the list is built, because the list itself reads UI texts
            // for its labels.
            RefreshLanguage();
            UpdateSkillList();
        }

        private void UpdateSkillList()
        {
            var text = new StringBuilder();
            // Skills hidden from the panel are filtered out before sorting, so an empty result
            // leaves the text blank.
            foreach (var usp in UserService.UserPlayerSkillList.Where(x => x.PlayerSkill.CanShowInSkillPanel()).OrderBy(x => x.PlayerSkill.Order))
            {
                text.Append(UserService.GetOtherText(OtherTextType.PlayerSkillName, usp.PlayerSkillId));
                // A locked skill shows only the wave that unlocks it, put into the WaveText
                // pattern.
                if (!usp.IsUnlocked)
                {
                    text.Append(" ").Append(string.Format(UserService.GetUIText("WaveText"), usp.PlayerSkill.UnlockWave));
                }
                else if (PlayerSkillId.IsUseSkillOnly(usp.PlayerSkillId))
                {
                    // A use-only skill shows the Amount of its current upgrade, which is the same
                    // figure the click handler checks before use.
                    text.Append(" ").Append(usp.CurrentPlayerSkillUpgrade.Amount).Append(" ").Append(usp.CurrentPlayerSkillUpgrade.UpgradeCurrencyType);
                }
                else
                {
                    text.Append(" ").Append(UserService.GetUIText("LevelText") + " " + usp.Level);
                    // With no next upgrade only the level shows, and a click on that skill does
                    // nothing.
                    if (usp.NextPlayerSkillUpgrade != null)
                    {
                        text.Append(" ").Append(Converters.ShortenNumberText(usp.NextPlayerSkillUpgrade.UpgradeCurrencyAmount)).Append(" ").Append(usp.NextPlayerSkillUpgrade.UpgradeCurrencyType);
                    }
                }
                text.AppendLine();
            }
            SkillListText.text = text.ToString();
        }

        /// <summary>
        /// Without enough currency the currency store opens for the shortfall.
        /// </summary>
        public void OnSkillButtonClick(int playerSkillId)
        {
            var usp = UserService.GetUserPlayerSkill(playerSkillId);
            bool useOnly = PlayerSkillId.IsUseSkillOnly(playerSkillId);
            // Missing, locked, or fully upgraded skills ignore the click, so the code below always
            // has an upgrade record to read.
            if (usp == null || !usp.IsUnlocked || (!useOnly && usp.NextPlayerSkillUpgrade == null))
            {
                return;
            }

            var cost = useOnly ? usp.CurrentPlayerSkillUpgrade : usp.NextPlayerSkillUpgrade;
            // Amount is cast to long so both kinds of skill go through the same currency check.
            long amount = useOnly ? (long)cost.Amount : cost.UpgradeCurrencyAmount;
            if (!UserService.CanSpendCurrency(cost.UpgradeCurrencyType, amount))
            {
                // The store is shown before Init, and Init receives the currency type and the full
                // cost.
                SoundManager.PlayButtonClose();
                ViewManager.CurrencyStorePanelView.Show(true);
                ViewManager.CurrencyStorePanelView.Init(cost.UpgradeCurrencyType, amount);
                return;
            }

            SoundManager.PlayButtonUpgrade();
            if (useOnly)
            {
                UserService.UseUserPlayerSkillByCurrency(usp);
            }
            else
            {
                UserService.UpgradeUserPlayerSkill(usp);
            }

            // Only while the UpgradeSkillButton tutorial is running does a purchase finish it and
            // start the close-menu step.
            if (UserService.IsTutorialStarted(Tutorial.UpgradeSkillButton))
            {
                UserService.CheckFinishTutorial(Tutorial.UpgradeSkillButton);
                UserService.CheckStartTutorial(Tutorial.UpgradeSkillCloseMenu);
            }
            // Rebuilt after the change so the new level and next cost appear.
            UpdateSkillList();
        }
    }
}
