using System.Linq;
using System.Text;
using MTD.Business;
using UnityEngine.UI;

namespace MTD.Views
{
    /// <summary>
    /// Map selection: the map groups in the chosen level (Normal or Hard), locked ones marked.
    /// Element and Master Challenge maps cost energy; with none left the player may refill it
    /// with gems.
    /// </summary>
    public class NewSelectMapPanelView : BasePausePanelView
    {
        public Button CloseButton;
        public Text MapListText;
        public Text EnergyText;
        private string _mapLevel = MapLevel.Normal;

        /// <summary>
        /// When the panel follows a lost or finished map it cannot be closed without a choice.
        /// </summary>
        public void Init(bool mustChoose = true)
        {
            RefreshLanguage();
            CloseButton.gameObject.SetActive(!mustChoose);
            _mapLevel = UserService.GetMap(UserService.UserData.CurrentMapId).MapLevel;
            UpdateMapList();
        }

        private void UpdateMapList()
        {
            var unlocked = UserService.GetUnlockedMapList();
            var text = new StringBuilder();
            foreach (int mapGroupId in UserService.AllMapGroupId)
            {
                int mapId = GetMapId(mapGroupId);
                if (mapId == 0)
                {
                    continue;
                }
                text.Append(UserService.GetOtherText(OtherTextType.MapName, mapId));
                if (!unlocked.Any(x => x.MapId == mapId))
                {
                    text.Append(" ").Append(UserService.GetUIText("LockedText"));
                }
                text.AppendLine();
            }
            MapListText.text = text.ToString();
            EnergyText.text = string.Format("{0}/{1}", UserService.UserData.UserEnergy, UserService.GetGeneralConfig("MaximumEnergyCount"));
        }

        private int GetMapId(int mapGroupId)
        {
            var mapGroup = UserService.GetMapGroup(mapGroupId);
            return _mapLevel == MapLevel.Hard ? mapGroup.HardMapId : mapGroup.NormalMapId;
        }

        public void OnNormalButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            _mapLevel = MapLevel.Normal;
            UpdateMapList();
        }

        public void OnHardButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            _mapLevel = MapLevel.Hard;
            UpdateMapList();
        }

        /// <summary>
        /// Each map button passes its map group; a locked map does nothing.
        /// </summary>
        public void OnMapButtonClick(int mapGroupId)
        {
            int mapId = GetMapId(mapGroupId);
            if (!UserService.GetUnlockedMapList().Any(x => x.MapId == mapId))
            {
                return;
            }
            SoundManager.PlayButtonGeneral();
            SelectMap(mapId);
        }

        /// <summary>
        /// Switches to the map and starts it in tower setup: the wave, the map image, the obstacles
        /// and the placed towers are reset, and the panels that led here are closed.
        /// </summary>
        public void SelectMap(int mapId)
        {
            if (UserService.GetMap(mapId).NeedEnergy && UserService.UserData.UserEnergy <= 0)
            {
                OfferEnergyRefill(mapId);
                return;
            }

            UserService.SelectMap(mapId);
            foreach (BasePanelView panel in new BasePanelView[] { ViewManager.LoseWavePanelView, ViewManager.LoseElementWavePanelView, ViewManager.LoseMasterWavePanelView,
                ViewManager.FinishMapPanelView, ViewManager.FinishElementMapPanelView, ViewManager.FinishMasterMapPanelView, ViewManager.TimeWarpPanelView, ViewManager.SettingPanelView })
            {
                if (panel.IsShowing())
                {
                    panel.Close();
                }
            }

            ViewManager.MapView.ClearEnemyWave();
            ViewManager.MapView.UpdateMapImage();
            ViewManager.MapView.RestoreAllObstacleView(false);
            ViewManager.TowerListView.UpdateTowerViewList(true);
            SoundManager.PlayMusic("background_music");
            ViewManager.TransitionOverlayView.ShowBlackOutOverlay(null);
            if (IsShowing())
            {
                Close();
            }
            ViewManager.MainMenuView.EnterTowerSetupMode();
        }

        /// <summary>
        /// A refill fills the energy for EnergyRefillGem gems, then the map is selected; without the
        /// gems the gem store opens.
        /// </summary>
        private void OfferEnergyRefill(int mapId)
        {
            long gemCost = (long)UserService.GetGeneralConfig("EnergyRefillGem");
            ViewManager.YesNoAlertPanelView.Show();
            ViewManager.YesNoAlertPanelView.Init(string.Empty, string.Format(UserService.GetUIText("EnergyRefillText"), gemCost),
                UserService.GetUIText("YesText"), UserService.GetUIText("NopeText"), yes =>
                {
                    if (!yes)
                    {
                        return;
                    }
                    if (!UserService.CanSpendGem(gemCost))
                    {
                        ViewManager.CurrencyStorePanelView.Show(true);
                        ViewManager.CurrencyStorePanelView.Init("Gem", gemCost);
                        return;
                    }
                    UserService.SpendGem(gemCost);
                    UserService.RestoreEnergy();
                    SelectMap(mapId);
                }, false);
        }
    }
}
