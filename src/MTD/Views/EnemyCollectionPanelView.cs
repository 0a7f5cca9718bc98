/*
 * Shows the encyclopedia entry of one met enemy at a time. Init finds the met enemies, sets the
 * counter and what is visible, and opens the first one. The previous and next buttons ask
 * UserService for the neighbour of _userEnemy and show it the same way.
 */
using System.Linq;
using MTD.Business;
using UnityEngine.UI;

namespace MTD.Views
{
    /// <summary>
    /// Enemy encyclopedia tab: one met enemy at a time, browsed with previous/next; showing an
    /// enemy marks it as read.
    /// </summary>
    public class EnemyCollectionPanelView : BaseTogglePanelView
    {
        public Text CountText;
        public Text NameText;
        public Text DescriptionText;
        public Image EnemyIcon;
        public Button PrevButton;
        public Button NextButton;
        private UserEnemy _userEnemy;

        /// <summary>
        /// Opens on the first met enemy in collection order; with none met only the count shows.
        /// </summary>
        public void Init()
        {
            RefreshLanguage();
            // Met enemies in their collection Order; the counter compares them with every enemy in
            // the dictionary, as in 3/20 for three met out of twenty.
            var unlocked = UserService.UserEnemyDict.Values.Where(x => x.IsUnlocked).OrderBy(x => x.Enemy.Order).ToList();
            CountText.text = string.Format("{0}/{1}", unlocked.Count, UserService.UserEnemyDict.Count);
            // The browsing buttons appear only when two or more enemies have been met.
            PrevButton.gameObject.SetActive(unlocked.Count > 1);
            NextButton.gameObject.SetActive(unlocked.Count > 1);
            NameText.gameObject.SetActive(unlocked.Count > 0);
            DescriptionText.gameObject.SetActive(unlocked.Count > 0);
            EnemyIcon.gameObject.SetActive(unlocked.Count > 0);
            // With none met this passes null, which clears _userEnemy and fills nothing.
            ShowEnemy(unlocked.FirstOrDefault());
        }

        private void ShowEnemy(UserEnemy userEnemy)
        {
            _userEnemy = userEnemy;
            if (userEnemy == null)
            {
                return;
            }

            NameText.text = UserService.GetEnemyText("Name", userEnemy.EnemyId);
            DescriptionText.text = UserService.GetEnemyText("Description", userEnemy.EnemyId);
            EnemyIcon.sprite = ViewManager.IconAtlas.GetSprite(userEnemy.Enemy.Icon);
            // Each display marks the enemy read, including the first one opened by Init.
            UserService.ReadUserEnemy(userEnemy);
        }

        public void OnPrevButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            ShowEnemy(UserService.GetPrevEnemy(_userEnemy));
        }

        public void OnNextButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            ShowEnemy(UserService.GetNextEnemy(_userEnemy));
        }
    }
}
