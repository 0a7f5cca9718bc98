/*
 * Runs the summon and evolve panel. Init binds the orb, gem and evolution stone balances to their
 * labels and button states, sets the gacha costs and the rare orb unlock, and advances the wave 1
 * or wave 3 summon tutorial. On the first call it builds one evolve cell per evolvable tower
 * group, and on later calls it only refreshes them. The gacha buttons are blocked while
 * _isGachaing is set: OnGachaAnimation sets it when the panel fades out for a pull and clears it
 * when the panel fades back in. A successful pull sets _gachaed, which on close can send the user
 * to the main menu edit screen.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;
using Melsatra;
using System;
using System.Collections.Generic;
using MTD.Business;
using MTD.Services;

namespace MTD.Views
{
    public class TowerGachaPanelView : BasePausePanelView
    {
        public CanvasGroup PanelContainer;
        public List<ParticleSystem> ParticleAnimationList;
        public Image CloseButton;

        public Image OrbGachaBackground;
        public Image OrbGachaRareBackground;
        public GameObject OrbGachaRareContainer;
        public GameObject OrbGachaRareBlock;
        public Text OrbGachaRareUnlockText;

        public Text OrbGachaCostText;
        public Text OrbGachaRareCostText;
        public Text GemGachaEpicCostText;

        public Text OrbText;
        public Text GemText;

        public Text EvolveStoreText;
        public GameObject SummonActiveContainer;
        public GameObject EvolveActiveContainer;
        public GameObject EvolveElementPrefab;
        public GameObject Grid;

        private List<TowerGachaEvolveElementView> _elementList;

        /// <summary>
        /// Created on first access so the list exists before the first Init adds cells.
        /// </summary>
        private List<TowerGachaEvolveElementView> ElementList
        {
            get
            {
                if (_elementList == null)
                {
                    _elementList = new List<TowerGachaEvolveElementView>();
                }
                return _elementList;
            }
        }

        /// <summary>
        /// _isGachaing blocks the gacha and close buttons during the pull animation. _gachaed
        /// records a pull since the last Init. _init marks that the evolve grid has been built. The
        /// two _canOrb flags hold whether the balance covers a single or a triple orb price.
        /// </summary>
        private bool _isGachaing;
        private bool _gachaed;
        private bool _init;
        private bool _canOrbGacha;
        private bool _canOrbGachaRare;

        public void Init(bool showPanelContainer = true)
        {
            // With showPanelContainer false, the container stays active but fully transparent, and
            // the particles below are hidden too.
            PanelContainer.alpha = showPanelContainer ? 1 : 0;
            PanelContainer.gameObject.SetActive(true);
            CloseButton.color = Color.white;
            _gachaed = false;
            AddDisposable(UserService.UserData.Subscribe(() => UserService.UserData.UserOrb, OnUserOrbChanged));
            AddDisposable(UserService.UserData.Subscribe(() => UserService.UserData.UserGem, OnUserGemChanged));
            AddDisposable(UserService.UserData.Subscribe(() => UserService.UserData.UserEvolutionStone, OnUserEvolutionStoneChanged));
            // The handlers are called once so the labels and button sprites match the current
            // balances before any change arrives.
            OnUserOrbChanged();
            OnUserGemChanged();
            OnUserEvolutionStoneChanged();
            GemGachaEpicCostText.text = UserService.GetGeneralConfig("GachaGem").ToString();
            RefreshLanguage();

            // The rare orb gacha unlocks once the wave entry at the configured value minus one has
            // been completed at least once. E.g. a config of 5 checks entry 4, while the label
            // shows 5.
            var unlocked = UserService.GetUserWave(1, (int)UserService.GetGeneralConfig("OrbGachaRareUnlockWave") - 1).CompleteCount > 0;
            OrbGachaRareContainer.SetActive(unlocked);
            OrbGachaRareBlock.SetActive(!unlocked);
            OrbGachaRareUnlockText.text = string.Format(UserService.GetUIText("UnlockAtWaveText"), (int)UserService.GetGeneralConfig("OrbGachaRareUnlockWave"));

            // Only the first matching tutorial step advances. Opening the panel finishes the orb
            // button step and starts the matching gacha step, which the single orb gacha click
            // later finishes.
            if (UserService.IsTutorialStarted("Wave1OrbButton"))
            {
                TrackEventService.TrackEvent("funnel_a_04_tapsummonmenu");
                UserService.CheckFinishTutorial("Wave1OrbButton");
                UserService.CheckStartTutorial("Wave1Gacha");
            }
            else if (UserService.IsTutorialStarted("Wave3OrbButton"))
            {
                TrackEventService.TrackEvent("funnel_a_14_tapsummonmenu");
                UserService.CheckFinishTutorial("Wave3OrbButton");
                UserService.CheckStartTutorial("Wave3Gacha");
            }
            foreach (var particle in ParticleAnimationList)
            {
                particle.gameObject.SetActive(showPanelContainer);
            }

            // Cells are instantiated once, in sorted order, and a group the service returns null
            // for gets no cell. Later Inits only reassign groups to the existing cells.
            if (!_init)
            {
                _init = true;
                foreach (var item in GetSortedEvolveTowerGroupIdList())
                {
                    var utg = UserService.GetUserTowerGroup(item);
                    if (utg != null)
                    {
                        var go = GameObject.Instantiate<GameObject>(EvolveElementPrefab);
                        // Scale is reset to one after parenting to the grid so the cell keeps its
                        // prefab size.
                        go.transform.SetParent(Grid.transform);
                        go.transform.localScale = Vector3.one;
                        var elementView = go.GetComponent<TowerGachaEvolveElementView>();

                        elementView.Init(utg, ElementSelected);

                        ElementList.Add(elementView);

                    }
                }
            } else
            {
                UpdateEvolveElement();
            }

            // Every Init opens on the summon tab.
            ChangeTag(true);
        }

        /// <summary>
        /// Returns group ids in three blocks, each sorted by ascending id. The first block holds
        /// groups that can evolve now, the second holds groups with evolution left, and the third
        /// holds groups with none left. E.g. group 3 finished, group 1 not ready and group 2 ready
        /// give [2, 1, 3].
        /// </summary>
        List<int> GetSortedEvolveTowerGroupIdList()
        {
            var evolvingList = new List<UserTowerGroup>();
            var normalList = new List<UserTowerGroup>();
            var finishList = new List<UserTowerGroup>();
            foreach (var item in UserService.HasEvolutionTowerGroupIdList)
            {
                var utg = UserService.GetUserTowerGroup(item);
                if (utg.HaveEvolution == false)
                {
                    finishList.Add(utg);
                } else if (UserService.CanEvolve(utg))
                {
                    evolvingList.Add(utg);
                } else
                {
                    normalList.Add(utg);
                }
            }
            var sortedEvolvingList = evolvingList.OrderBy(x => x.TowerGroupId);
            var sortedNormalList = normalList.OrderBy(x => x.TowerGroupId);
            var sortedFinishList = finishList.OrderBy(x => x.TowerGroupId);

            var result = new List<int>();

            if (sortedEvolvingList != null && sortedEvolvingList.Count() > 0)
            {
                foreach (UserTowerGroup item in sortedEvolvingList)
                {
                    result.Add(item.TowerGroupId);
                }
            }

            if (sortedNormalList != null && sortedNormalList.Count() > 0)
            {
                foreach (UserTowerGroup item in sortedNormalList)
                {
                    result.Add(item.TowerGroupId);
                }
            }

            if (sortedFinishList != null && sortedFinishList.Count() > 0)
            {
                foreach (UserTowerGroup item in sortedFinishList)
                {
                    result.Add(item.TowerGroupId);
                }
            }

            return result;
        }

        /// <summary>
        /// Cell i receives the i-th id of a freshly sorted list. The cells stay in place while
        /// groups move between them as their state changes. It expects the sorted list to hold at
        /// least as many ids as there are cells.
        /// </summary>
        public void UpdateEvolveElement()
        {
            var sortedIdList = GetSortedEvolveTowerGroupIdList();
            int i = 0;
            foreach (var item in ElementList)
            {
                item.UpdateUI(UserService.GetUserTowerGroup(sortedIdList[i]));
                i++;
            }
        }

        /// <summary>
        /// Orders group ids by whether they have evolution left, then by whether they can evolve
        /// now, then by ascending id. It resolves IUserService from the service container on every
        /// comparison.
        /// </summary>
        public class TowerGroupComparer : IComparer<int>
        {
            public int Compare(int groupIdA, int groupIdB)
            {
                IUserService userService;
                Melsatra.SC.TryResolve<IUserService>(out userService);
                var groupA = userService.GetUserTowerGroup(groupIdA);
                var groupB = userService.GetUserTowerGroup(groupIdB);
                if (groupA.HaveEvolution && !groupB.HaveEvolution)
                {
                    return -1;
                }
                if (groupB.HaveEvolution && !groupA.HaveEvolution)
                {
                    return 1;
                }
                if (userService.CanEvolve(groupA) && !userService.CanEvolve(groupB))
                {
                    return -1;
                }
                if (userService.CanEvolve(groupB) && !userService.CanEvolve(groupA))
                {
                    return 1;
                }
                if (groupIdA > groupIdB)
                {
                    return 1;
                }
                if (groupIdA < groupIdB)
                {
                    return -1;
                }
                return 0;
            }
        }

        private void ElementSelected(TowerGachaEvolveElementView elementView)
        {
            ViewManager.TowerDetailPanelView.Show();
            // Opens the detail panel for the clicked cell's group with prev/next hidden and
            // evolution shown.
            ViewManager.TowerDetailPanelView.Init(elementView.UserTowerGroup, false);
        }

        /// <summary>
        /// With start true, the panel and close button fade out over 0.2 seconds and the container
        /// is deactivated when the fade ends. With start false, the fade is reversed and
        /// _isGachaing is cleared only after the close button finishes fading in, so the buttons
        /// stay blocked during the fade. SetUpdate(true) makes the tweens run on unscaled time.
        /// </summary>
        public void OnGachaAnimation(bool start)
        {
            if (start)
            {
                _isGachaing = true;
                PanelContainer.DOFade(0, 0.2f).SetUpdate(true).
                OnComplete(() =>
                {
                    PanelContainer.gameObject.SetActive(false);
                });
                CloseButton.DOFade(0, 0.2f).SetUpdate(true);
                foreach (var particle in ParticleAnimationList)
                {
                    particle.gameObject.SetActive(false);
                }
            }
            else
            {
                PanelContainer.gameObject.SetActive(true);
                PanelContainer.DOFade(1, 0.2f).SetUpdate(true);
                CloseButton.DOFade(1, 0.2f).SetUpdate(true).
                OnComplete(() =>
                {
                    _isGachaing = false;
                });
                foreach (var particle in ParticleAnimationList)
                {
                    particle.gameObject.SetActive(true);
                }
            }
        }

        public void OnUserOrbChanged()
        {
            OrbText.text = Converters.ShortenNumberText(UserService.UserData.UserOrb);
            var orbPrice = (int)UserService.GetGeneralConfig("GachaOrb");
            _canOrbGacha = UserService.CanSpendCurrency("Orb", orbPrice);
            // The rare orb gacha costs three single pulls, e.g. a price of 100 needs 300 orbs for
            // the blue button, and the label shows 300.
            _canOrbGachaRare = UserService.CanSpendCurrency("Orb", orbPrice * 3);

            OrbGachaBackground.sprite = _canOrbGacha ? ViewManager.UIAtlas.GetSprite("button_blue") : ViewManager.UIAtlas.GetSprite("button_grey");
            OrbGachaRareBackground.sprite = _canOrbGachaRare ? ViewManager.UIAtlas.GetSprite("button_blue") : ViewManager.UIAtlas.GetSprite("button_grey");

            OrbGachaCostText.GetComponent<Outline>().effectColor = _canOrbGacha ? GameColor.BlueOutline : GameColor.GreyOutline;
            OrbGachaRareCostText.GetComponent<Outline>().effectColor = _canOrbGachaRare ? GameColor.BlueOutline : GameColor.GreyOutline;

            OrbGachaCostText.text = Converters.ShortenNumberText(orbPrice);
            OrbGachaRareCostText.text = Converters.ShortenNumberText(orbPrice * 3);

        }

        public void OnUserGemChanged()
        {
            GemText.text = Converters.ShortenNumberText(UserService.UserData.UserGem);
        }

        public void OnUserEvolutionStoneChanged()
        {
            EvolveStoreText.text = Converters.ShortenNumberText(UserService.UserData.UserEvolutionStone);
        }

        public void OnOrbGachaButtonClick()
        {
            if (!_isGachaing)
            {
                SoundManager.PlayButtonGeneral();
                // GachaTowerPiece returns whether the pull happened. Only a successful pull marks
                // _gachaed and refreshes the collection count.
                if (ViewManager.GachaTowerPiece("OrbGacha"))
                {
                    _gachaed = true;
                    ViewManager.TowerCollectionPanelView.UpdateTowerCountText();
                    // Only the single orb pull advances the summon tutorial.
                    if (UserService.IsTutorialStarted("Wave1Gacha"))
                    {
                        TrackEventService.TrackEvent("funnel_a_05_tapsummonorb");
                        UserService.CheckFinishTutorial("Wave1Gacha");
                    }
                    else if (UserService.IsTutorialStarted("Wave3Gacha"))
                    {
                        TrackEventService.TrackEvent("funnel_a_15_tapsummonorb");
                        UserService.CheckFinishTutorial("Wave3Gacha");
                    }
                }
            }
        }

        public void OnOrbGachaRareButtonClick()
        {
            if (!_isGachaing)
            {
                SoundManager.PlayButtonGeneral();
                if (ViewManager.GachaTowerPiece("OrbGachaRare"))
                {
                    _gachaed = true;
                    ViewManager.TowerCollectionPanelView.UpdateTowerCountText();
                }
            }
        }

        public void OnGemGachaEpicButtonClick()
        {
            if (!_isGachaing)
            {
                SoundManager.PlayButtonGeneral();
                if (ViewManager.GachaTowerPiece("GemGachaEpic"))
                {
                    _gachaed = true;
                    ViewManager.TowerCollectionPanelView.UpdateTowerCountText();
                }
                else
                {
                    // Any failed gem pull opens the store asking for the configured gem cost.
                    ViewManager.CurrencyStorePanelView.Show();
                    ViewManager.CurrencyStorePanelView.Init("Gem", (int)UserService.GetGeneralConfig("GachaGem"));
                }
            }
        }

        public override void OnCloseButtonClick()
        {
            // Ignored during the pull animation. After closing, if anything was pulled since Init
            // and a tower can be assigned, the collection panel is closed if it is open, and the
            // main menu edit screen opens.
            if (!_isGachaing)
            {
                base.OnCloseButtonClick();
                if (_gachaed && UserService.CanAssignUserTower())
                {
                    if (ViewManager.TowerCollectionPanelView.gameObject.activeSelf)
                    {
                        ViewManager.TowerCollectionPanelView.Close();
                    }
                    ViewManager.MainMenuView.OnOpenEditButtonClick();
                }
            }
        }

        public void OnBtnSummonClick()
        {
            SoundManager.PlayButtonGeneral();
            ChangeTag(true);
        }

        void ChangeTag(bool showSummon)
        {
            // The summon and evolve containers act as mutually exclusive tabs.
            SummonActiveContainer.SetActive(showSummon);
            EvolveActiveContainer.SetActive(!showSummon);
        }

        public void OnBtnEvolveClick()
        {
            SoundManager.PlayButtonGeneral();
            ChangeTag(false);
        }

        public override void Close()
        {
            if (ViewManager.TowerCollectionPanelView.gameObject.activeSelf)
            {
                ViewManager.TowerCollectionPanelView.UpdateGlowDot();
            }
            // Reset so that closing mid-animation does not leave the buttons blocked on the next
            // open.
            _isGachaing = false;
            base.Close();
        }

        public override void RefreshLanguage()
        {
            base.RefreshLanguage();
        }
    }
}
