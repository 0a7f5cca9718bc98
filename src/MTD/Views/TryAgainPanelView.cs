using Melsatra;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    /// <summary>
    /// Retries the lost wave with the retry bonus: free once the free-retry countdown is over,
    /// otherwise for the gem cost of the current retry count.
    /// </summary>
    public class TryAgainPanelView : BasePausePanelView
    {
        public Text BonusText;
        public Text FreeRetryText;
        public Text GemCostText;
        public GameObject FreeContainer;
        public GameObject GemContainer;

        public void Init()
        {
            RefreshLanguage();
            BonusText.text = string.Format(UserService.GetUIText("LoseWavePanelText3"), (UserService.GetGeneralConfig("RetryBonusAmount") * 100).ToString());
            GemCostText.text = UserService.GetCurrentRetryConfig().GemCost.ToString();
            ClearDisposables();
            AddDisposable(PropertyWeakSubscription.Subscribe(UserService.UserData, () => UserService.UserData.FreeRetryRemainTime, UpdateFreeRetry));
            UpdateFreeRetry();
        }

        private void UpdateFreeRetry()
        {
            bool free = UserService.UserData.FreeRetryRemainTime <= 0;
            FreeContainer.SetActive(free);
            GemContainer.SetActive(!free);
            FreeRetryText.text = free ? UserService.GetUIText("FreeText") : Converters.UnitTimerText(UserService.UserData.FreeRetryRemainTime, true, 2);
        }

        /// <summary>
        /// A free retry restarts the countdown; a paid one needs the gems, or opens the gem store.
        /// Then the lost wave starts again in tower setup, as the time warp does.
        /// </summary>
        public void OnTryAgainButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            if (UserService.UserData.FreeRetryRemainTime <= 0)
            {
                UserService.RefreshFreeRetryCooldown();
            }
            else
            {
                long gemCost = UserService.GetCurrentRetryConfig().GemCost;
                if (!UserService.CanSpendGem(gemCost))
                {
                    ViewManager.CurrencyStorePanelView.Show(true);
                    ViewManager.CurrencyStorePanelView.Init("Gem", gemCost);
                    return;
                }
                UserService.SpendGem(gemCost);
            }

            ViewManager.LoseWavePanelView.Close();
            UserService.CheckUpdateWaveRecord();
            UserService.Retry(UserService.UserData.CurrentWave, true);
            ViewManager.MapView.RestoreAllObstacleView(false);
            SoundManager.PlayMusic("background_music");
            ViewManager.TransitionOverlayView.ShowBlackOutOverlay(null);
            ViewManager.MainMenuView.EnterTowerSetupMode();
            Close();
        }
    }
}
