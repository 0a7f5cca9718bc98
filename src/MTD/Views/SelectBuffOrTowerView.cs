using System.Collections.Generic;
using MTD.Business;
using UnityEngine.UI;

namespace MTD.Views
{
    /// <summary>
    /// Master Challenge power-up brought by the salesman: one of three master skills gains a level,
    /// or one of three towers is picked and placed in edit mode. The pick starts the next wave.
    /// </summary>
    public class SelectBuffOrTowerView : BasePausePanelView
    {
        private const int ChoiceCount = 3;

        public Text DialogText;
        public List<Text> ChoiceTextList = new List<Text>();
        public List<Image> ChoiceIconList = new List<Image>();
        private List<UserPlayerSkill> _skillList = new List<UserPlayerSkill>();
        private List<UserTowerGroup> _towerList = new List<UserTowerGroup>();

        public void Init(WavePowerups wavePowerups)
        {
            RefreshLanguage();
            _skillList.Clear();
            _towerList.Clear();
            // A video bonus is a bonus the player gets after an advert, which the game always
            // completes.
            if (wavePowerups.Powerup == Powerup.Bonus || wavePowerups.Powerup == Powerup.VideoBonus)
            {
                _skillList = UserService.GetRandomMasterUserPlayerSkill(ChoiceCount);
                DialogText.text = UserService.GetOtherText(wavePowerups.Powerup == Powerup.Bonus ? OtherTextType.MasterChallengeBuffDialog : OtherTextType.MasterChallengeVideoDialog, wavePowerups.MapId);
            }
            else if (wavePowerups.Powerup == Powerup.Tower)
            {
                _towerList = UserService.GetRandomUserTowerGroup(ChoiceCount, wavePowerups.BanList);
                DialogText.text = UserService.GetOtherText(OtherTextType.MasterChallengeMonsterDialog, wavePowerups.MapId);
            }

            for (int i = 0; i < ChoiceTextList.Count; i++)
            {
                bool hasChoice = i < _skillList.Count || i < _towerList.Count;
                ChoiceTextList[i].gameObject.SetActive(hasChoice);
                if (i < _skillList.Count)
                {
                    ChoiceTextList[i].text = UserService.GetOtherText(OtherTextType.PlayerSkillName, _skillList[i].PlayerSkillId);
                    ChoiceIconList[i].sprite = ViewManager.UIAtlas.GetSprite(_skillList[i].PlayerSkill.Icon);
                }
                else if (i < _towerList.Count)
                {
                    ChoiceTextList[i].text = UserService.GetTowerText("Name", _towerList[i].TowerId);
                    ChoiceIconList[i].sprite = ViewManager.GetTowerSprite(_towerList[i]);
                }
            }
        }

        /// <summary>
        /// Each choice button passes its index; with nothing to choose the index is ignored.
        /// </summary>
        public void OnSelectButtonClick(int index)
        {
            SoundManager.PlayButtonGeneral();
            Close();
            if (index < _skillList.Count)
            {
                UserService.UpgradeUserPlayerSkill(_skillList[index], false);
            }
            else if (index < _towerList.Count)
            {
                // The selected tower is placed by tapping a slot; edit mode cannot close before.
                UserService.SetSelectedMasterChallengeUserTower(_towerList[index]);
                ViewManager.MainMenuView.OnOpenEditButtonClick();
            }

            UserService.UpdateSalesmanAction(NpcActionType.Leave);
            UserService.StartMasterWaveWithSelection();
        }
    }
}
