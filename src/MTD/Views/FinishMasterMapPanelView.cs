/*
 * Finish panel for master-challenge maps. It splits UserData.MasterChallengeResult into wave, loot
 * and bonus amounts and shows each one with their sum. It also keeps an energy label in step with
 * the user's energy. The retry button selects the current map again, and the other button returns
 * to map selection.
 */
using MTD.Services;
using Melsatra;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class FinishMasterMapPanelView : FinishMapPanelView
    {
        public Text TextCompleteWaveTitle;
        public Text TextCompleteWaveValue;
        public Text TextLootValue;
        public Text TextBonusValue;
        public Text TextFinalValue;
        public Text TextEnergy;

        public override void Init()
        {
            base.Init();
            var completeWaveAmount = 0;
            var lootAmount = 0;
            var bonusAmount = 0;
            var resultParts = UserService.UserData.MasterChallengeResult.Split((new char[] { '_' }));

            // Only the first three parts are read, and later ones are ignored. A missing or
            // non-numeric part stays 0, since TryParse writes 0 on failure. For "120_45_30" the
            // total is 195; for "120_x" it is 120.
            for (var i = 0; i < resultParts.Length; i++)
            {
                switch(i)
                {
                    case 0:
                        int.TryParse(resultParts[i], out completeWaveAmount);
                        break;

                    case 1:
                        int.TryParse(resultParts[i], out lootAmount);
                        break;

                    case 2:
                        int.TryParse(resultParts[i], out bonusAmount);
                        break;
                }
            }

            var finalAmount = completeWaveAmount + lootAmount + bonusAmount;
            TextCompleteWaveTitle.text = UserService.GetUIText("CompleteWaveText").Replace("[AMOUNT]", UserService.UserData.CurrentWave.ToString());
            TextCompleteWaveValue.text = completeWaveAmount.ToString();
            TextLootValue.text = lootAmount.ToString();
            TextBonusValue.text = bonusAmount.ToString();
            TextFinalValue.text = finalAmount.ToString();


            // The subscription updates the label whenever UserEnergy changes and is registered
            // with AddDisposable. The direct call fills the label immediately.
            AddDisposable(PropertyWeakSubscription.Subscribe<Business.UserData, int>(UserService.UserData, () => UserService.UserData.UserEnergy, OnUpdateEnergy));
            OnUpdateEnergy();
        }

        private void OnUpdateEnergy()
        {
            var maxEnergy = UserService.GetGeneralConfig("MaximumEnergyCount");
            // Energy is shown as current over maximum, with the maximum taken from the
            // "MaximumEnergyCount" general config entry.
            TextEnergy.text = string.Format("{0}/{1}", UserService.UserData.UserEnergy, maxEnergy);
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
            ViewManager.NewSelectMapPanelView.Show();
        }
    }
}
