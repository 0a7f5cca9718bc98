/*
 * Wave-lost panel that shows the black-out overlay, plays the lose sound and sets a level-based
 * background. It reports a failure event and shows the wave reached with a new-record marker. It
 * splits a stored challenge result into wave, loot and bonus values plus their sum. It also shows
 * the player's energy against the configured maximum and keeps that text current through a weak
 * property subscription registered for disposal with the panel.
 */
using System;
using System.Linq.Expressions;
using Melsatra;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class LoseMasterWavePanelView : BasePausePanelView
    {
        public Image WaveBg;

        public Text TitleText;

        public Text NewRecordText;

        public Text TextCompleteWaveTitle;

        public Text TextCompleteWaveValue;

        public Text TextLootValue;

        public Text TextBonusValue;

        public Text TextFinalValue;

        public Text TextEnergy;

        public void Init()
        {
            ViewManager.TransitionOverlayView.ShowBlackOutOverlay();
            SoundManager.Play("sfx_lose_wave");

            Business.UserMap userMap = UserService.GetUserMap(UserService.UserData.CurrentMapId);
            switch (userMap.Map.MapLevel)
            {
                case "Normal":
                    WaveBg.sprite = ViewManager.UIAtlas.GetSprite("prestige_wave_bg");
                    break;

                case "Hard":
                    WaveBg.sprite = ViewManager.UIAtlas.GetSprite("prestige_wave_bg_hard");
                    break;
            }

            // The event key pads the map id and wave to two digits; for example, map 3 and wave 7
            // give fail_03_07.
            string eventKey = string.Format("fail_{0:00}_{1:00}", UserService.UserData.CurrentMapId, UserService.UserData.CurrentWave);
            TrackEventService.TrackEvent(eventKey);

            TitleText.text = string.Format(UserService.GetUIText("WaveText"), UserService.UserData.CurrentWave);
            // The marker shows only when the current wave is higher than the stored record, not
            // when it equals it.
            NewRecordText.gameObject.SetActive(UserService.UserData.CurrentWave > userMap.WaveRecord);

            int wave = 0, loot = 0, bonus = 0;
            // The result holds wave, loot and bonus separated by underscores; for example,
            // "12_30_5" gives a total of 47. Missing or unparseable parts count as 0, and any
            // parts after the third are ignored.
            if (!string.IsNullOrEmpty(UserService.UserData.MasterChallengeResult))
            {
                string[] lootDataSplit = UserService.UserData.MasterChallengeResult.Split('_');
                for (int i = 0; i < lootDataSplit.Length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            int.TryParse(lootDataSplit[i], out wave);
                            break;
                        case 1:
                            int.TryParse(lootDataSplit[i], out loot);
                            break;
                        case 2:
                            int.TryParse(lootDataSplit[i], out bonus);
                            break;
                    }
                }
            }

            int total = wave + loot + bonus;

            // The title reports completed waves, one less than the current wave; for example, wave
            // 8 shows 7.
            TextCompleteWaveTitle.text = UserService.GetUIText("CompleteWaveText").Replace("[AMOUNT]", (UserService.UserData.CurrentWave - 1).ToString());
            TextCompleteWaveValue.text = wave.ToString();
            TextLootValue.text = loot.ToString();
            TextBonusValue.text = bonus.ToString();
            TextFinalValue.text = total.ToString();

            AddDisposable(PropertyWeakSubscription.Subscribe(
                            UserService.UserData,
                            () => UserService.UserData.UserEnergy,
                            OnUpdateEnergy));
            // Called once directly so the energy text is filled before the first change
            // notification.
            OnUpdateEnergy();

            RefreshLanguage();
        }

        private void OnUpdateEnergy()
        {
            TextEnergy.text = string.Format("{0}/{1}", UserService.UserData.UserEnergy, UserService.GetGeneralConfig("MaximumEnergyCount"));
        }

        public void OnBtnTryAgainClick()
        {
            SoundManager.PlayButtonGeneral();
            ViewManager.NewSelectMapPanelView.SelectMap(UserService.UserData.CurrentMapId);
        }

        public void OnBtnSelectMapClick()
        {
            SoundManager.PlayButtonGeneral();
            ViewManager.NewSelectMapPanelView.Init();
            ViewManager.NewSelectMapPanelView.Show(true);
        }
    }
}
