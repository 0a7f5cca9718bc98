/*
 * Builds and keeps the tower collection screen, grouping cards by the rarities Common, Rare, Epic,
 * Legendary and Ultra. The first Init creates one card per tower group from
 * UserService.UserTowerGroupDictionary inside the matching grid. Later Init calls reuse those
 * cards and only redraw and resubscribe them. The five card lists feed the unlocked/total
 * counters, single-card refreshes by UserTower, language refresh and Close. Close clears every
 * card's disposables before the next Init subscribes again. A glow-dot particle effect follows the
 * scroll position and is hidden when a detail or gacha panel opens.
 */
using System.Linq;
using Melsatra;
using System.Collections.Generic;
using UnityEngine;
using MTD.Business;
using UnityEngine.UI;


namespace MTD.Views
{
    public class TowerCollectionPanelView : BaseTogglePanelView
    {
        public Text UnlockText;

        public Text CommonTowerCountText;
        public Text RareTowerCountText;
        public Text EpicTowerCountText;
        public Text LegendaryTowerCountText;
        public Text UltraTowerCountText;
        public LayoutGroup CommonTowerGrid;
        public LayoutGroup RareTowerGrid;
        public LayoutGroup EpicTowerGrid;
        public LayoutGroup LegendaryTowerGrid;
        public LayoutGroup UltraTowerGrid;
        public GameObject TowerCollectionElementPrefab;

        public List<TowerCollectionElementView> CommonTowerList = new List<TowerCollectionElementView>();
        public List<TowerCollectionElementView> RareTowerList = new List<TowerCollectionElementView>();
        public List<TowerCollectionElementView> EpicTowerList = new List<TowerCollectionElementView>();
        public List<TowerCollectionElementView> LegendaryTowerList = new List<TowerCollectionElementView>();
        public List<TowerCollectionElementView> UltraTowerList = new List<TowerCollectionElementView>();

        /// <summary>
        /// Cards are built once. The lists then keep them for the panel's lifetime.
        /// </summary>
        private bool _inited;
        public RectTransform ScrollGrid;
        public UnscaledTimeParticleSystem GlowDot;

        public void Init()
        {
            if (!this._inited)
            {
                this._inited = true;
                // Each rarity is matched by exact, case-sensitive string. A group with any other
                // rarity gets no card, and cards appear in the dictionary's enumeration order.
                this.CommonTowerList =
                    UserService.UserTowerGroupDictionary.Values.Where(x => x.Rarity == "Common")
						.Select(x => CreateElementView(x, this.CommonTowerGrid.transform))
						.ToList();

                this.RareTowerList =
                    UserService.UserTowerGroupDictionary.Values.Where(x => x.Rarity == "Rare")
						.Select(x => CreateElementView(x, this.RareTowerGrid.transform))
						.ToList();

                this.EpicTowerList =
                    UserService.UserTowerGroupDictionary.Values.Where(x => x.Rarity == "Epic")
						.Select(x => CreateElementView(x, this.EpicTowerGrid.transform))
						.ToList();

                this.LegendaryTowerList =
                    UserService.UserTowerGroupDictionary.Values.Where(x => x.Rarity == "Legendary")
						.Select(x => CreateElementView(x, this.LegendaryTowerGrid.transform))
						.ToList();

                this.UltraTowerList =
                    UserService.UserTowerGroupDictionary.Values.Where(x => x.Rarity == "Ultra")
						.Select(x => CreateElementView(x, this.UltraTowerGrid.transform))
						.ToList();
            }
            else
            {
                // Redraws the existing cards. This relies on Close having cleared the
                // subscriptions the previous Resubscribe added.
                foreach (var item in this.CommonTowerList)
                {
                    item.Resubscribe();
                }
                foreach (var item in this.RareTowerList)
                {
                    item.Resubscribe();
                }
                foreach (var item in this.EpicTowerList)
                {
                    item.Resubscribe();
                }
                foreach (var item in this.LegendaryTowerList)
                {
                    item.Resubscribe();
                }
                foreach (var item in this.UltraTowerList)
                {
                    item.Resubscribe();
                }
            }

            // Takes the first VerticalLayoutGroup under the panel as the scroll content and sets
            // its y to 0, so the list reopens at the top.
            var scrollContent = base.GetComponentInChildren<VerticalLayoutGroup>().GetComponent<RectTransform>();
            scrollContent.anchoredPosition = new Vector2(scrollContent.anchoredPosition.x, 0);

            this.UpdateTowerCountText();
            RefreshLanguage();
        }

        public void UpdateGlowDot()
        {
            // The dot shows only while the grid sits near the top, with y between -0.1 and 16. For
            // example, y = 10 shows it and y = 20 hides it.
            if (ScrollGrid.anchoredPosition.y <= 16f && ScrollGrid.anchoredPosition.y >= -0.1f)
                ToggleGlowDot(true);
            else
                ToggleGlowDot(false);
        }

        public void ToggleGlowDot(bool show)
        {
            // SetActive is called only when the state actually changes.
            if (GlowDot.gameObject.activeSelf != show)
                GlowDot.gameObject.SetActive(show);
        }

        private TowerCollectionElementView CreateElementView(UserTowerGroup userTowerGroup, Transform parent)
        {
            var elementObject = GameObject.Instantiate(this.TowerCollectionElementPrefab);
            // After reparenting, the scale is reset to one so the card keeps its prefab size
            // whatever the grid's scale.
            elementObject.transform.SetParent(parent);
            elementObject.transform.localScale = Vector3.one;
            var view = elementObject.GetComponent<TowerCollectionElementView>();
            view.Init(userTowerGroup);
            return view;
        }

        public void UpdateTowerCountText()
        {
            // A card counts as unlocked when its gacha level is above zero. Three unlocked out of
            // eight Common cards reads "3/8".
            var commonTowerCount = this.CommonTowerList.Count(x => x.GachaLevel > 0);
            var rareTowerCount = this.RareTowerList.Count(x => x.GachaLevel > 0);
            var epicTowerCount = this.EpicTowerList.Count(x => x.GachaLevel > 0);
            var legendaryTowerCount = this.LegendaryTowerList.Count(x => x.GachaLevel > 0);
            var ultraTowerCount = this.UltraTowerList.Count(x => x.GachaLevel > 0);
            var maxCommonTowerCount = this.CommonTowerList.Count;
            var maxRareTowerCount = this.RareTowerList.Count;
            var maxEpicTowerCount = this.EpicTowerList.Count;
            var maxLegendaryTowerCount = this.LegendaryTowerList.Count;
            var maxUltraTowerCount = this.UltraTowerList.Count;
            this.CommonTowerCountText.text = commonTowerCount + "/" + maxCommonTowerCount;
            this.RareTowerCountText.text = rareTowerCount + "/" + maxRareTowerCount;
            this.EpicTowerCountText.text = epicTowerCount + "/" + maxEpicTowerCount;
            this.LegendaryTowerCountText.text = legendaryTowerCount + "/" + maxLegendaryTowerCount;
            this.UltraTowerCountText.text = ultraTowerCount + "/" + maxUltraTowerCount;
            // The localized UnlockedText format receives the unlocked total and the overall card
            // total, summed across all five rarities.
            this.UnlockText.text = string.Format(UserService.GetUIText("UnlockedText"), commonTowerCount + rareTowerCount + epicTowerCount + legendaryTowerCount + ultraTowerCount, maxCommonTowerCount + maxRareTowerCount + maxEpicTowerCount + maxLegendaryTowerCount + maxUltraTowerCount);
        }

        public void UpdateElementView(UserTower userTower)
        {
            // Chooses the list by the tower's rarity, then finds the card whose group's current
            // tower equals this UserTower under ==. An unknown rarity or no match yields null and
            // nothing is redrawn.
            var towerCollectionElementView =
                userTower.Tower.Rarity == "Common"
                    ? this.CommonTowerList.FirstOrDefault(x => x.UserTowerGroup.CurrentUserTower == userTower)
                    : userTower.Tower.Rarity == "Rare"
                        ? this.RareTowerList.FirstOrDefault(x => x.UserTowerGroup.CurrentUserTower == userTower)
                        : userTower.Tower.Rarity == "Epic"
                            ? this.EpicTowerList.FirstOrDefault(x => x.UserTowerGroup.CurrentUserTower == userTower)
                            : userTower.Tower.Rarity == "Legendary"
                                ? this.LegendaryTowerList.FirstOrDefault(
                                    x => x.UserTowerGroup.CurrentUserTower == userTower)
                                : userTower.Tower.Rarity == "Ultra" ? this.UltraTowerList.FirstOrDefault(x => x.UserTowerGroup.CurrentUserTower == userTower) : null;

            if (towerCollectionElementView != null)
            {
                // Clears the card's old subscriptions before Resubscribe adds new ones, so
                // handlers do not stack.
                towerCollectionElementView.ClearDisposables();
                towerCollectionElementView.Resubscribe();
            }
        }

        public void OnGachaButtonClick()
        {
            SoundManager.PlayOpenTowerGachaPanel();
            ViewManager.TowerGachaPanelView.Show(true);
            ViewManager.TowerGachaPanelView.Init(true);
            // The glow dot is hidden while the gacha panel is opened.
            ViewManager.TowerCollectionPanelView.ToggleGlowDot(false);
        }

        /// <summary>
        /// Clears every card's subscriptions before the base close. The next Init's Resubscribe
        /// then starts from none.
        /// </summary>
        public override void Close()
        {
            foreach (var item in this.CommonTowerList)
            {
                item.ClearDisposables();
            }
            foreach (var item in this.RareTowerList)
            {
                item.ClearDisposables();
            }
            foreach (var item in this.EpicTowerList)
            {
                item.ClearDisposables();
            }
            foreach (var item in this.LegendaryTowerList)
            {
                item.ClearDisposables();
            }
            foreach (var item in this.UltraTowerList)
            {
                item.ClearDisposables();
            }
            base.Close();
        }

        /// <summary>
        /// Refreshes every card before the panel's own texts. Init calls this after the cards are
        /// built or redrawn.
        /// </summary>
        public override void RefreshLanguage()
        {
            foreach (var item in this.CommonTowerList)
            {
                item.RefreshLanguage();
            }
            foreach (var item in this.RareTowerList)
            {
                item.RefreshLanguage();
            }
            foreach (var item in this.EpicTowerList)
            {
                item.RefreshLanguage();
            }
            foreach (var item in this.LegendaryTowerList)
            {
                item.RefreshLanguage();
            }
            foreach (var item in this.UltraTowerList)
            {
                item.RefreshLanguage();
            }
            base.RefreshLanguage();
        }
    }
}
