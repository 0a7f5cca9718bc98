/*
 * Lists the player's achievements and pauses the game while open, through its base class. The
 * first Init builds one row per user achievement that still has an achievement; later calls to
 * Init only resubscribe those rows, because Close cleared their subscriptions. Each Init then
 * scrolls to the first row with a claimable reward, or back to the top, and refreshes the text.
 */
using UnityEngine;
using UnityEngine.UI;
using Melsatra;
using System.Collections.Generic;
using System.Linq;
using MTD.Business;
using MTD.Managers;

namespace MTD.Views
{
    public class AchievementPanelView : BasePausePanelView
    {
        public List<AchievementElementView> List = new List<AchievementElementView>();
        public LayoutGroup AchievementElementGrid;
        public GameObject AchievementElementPrefab;
        bool _inited = false;

        public void Init()
        {
            if (!_inited)
            {
                _inited = true;
                // Rows follow UserAchievementList order, and that order decides which claimable
                // row is scrolled to.
                List = System.Linq.Enumerable.ToList(from x in UserService.UserAchievementList where x.Achievement != null select CreateElementView(x));
            }
            else
            {
                // Rows whose achievement ran out were hidden when claimed and are skipped here.
                foreach (AchievementElementView x in List.Where(x => x.UserAchievement.Achievement != null))
                {
                    x.Resubscribe();
                }
            }

            bool hasShown = false;

            foreach (var x in List)
            {
                // Button visibility was just set by Resubscribe through UpdateDisplay, so it
                // reflects current claimability.
                if (x.RewardButton.gameObject.activeSelf)
                {
                    x.ScrollToPosition();
                    hasShown = true;
                    break;
                }
            }

            if (!hasShown)
            {
                RectTransform contentTransform = GetComponentInChildren<VerticalLayoutGroup>().GetComponent<RectTransform>();
                contentTransform.anchoredPosition = new Vector2(contentTransform.anchoredPosition.x, 0);
            }
            RefreshLanguage();
        }

        public AchievementElementView CreateElementView(UserAchievement userAchievement)
        {
            GameObject achievementView = GameObject.Instantiate(AchievementElementPrefab);
            // SetParent keeps the world transform, which can change the scale; resetting it makes
            // each row match the grid.
            achievementView.transform.SetParent(AchievementElementGrid.transform);
            achievementView.transform.localScale = Vector3.one;
            AchievementElementView achievementElementView = achievementView.GetComponent<AchievementElementView>();
            achievementElementView.Init(userAchievement);
            return achievementElementView;
        }

        public override void Close()
        {
            foreach (var x in List)
            {
                // Drops every row's subscriptions so the next Init can resubscribe without
                // doubling them.
                x.ClearDisposables();
            }
            base.Close();
        }

        public override void RefreshLanguage()
        {
            foreach (var x in List)
            {
                x.RefreshLanguage();
            }
            base.RefreshLanguage();
        }
    }
}
