/*
 * Fills the edit-mode info card of a tapped tower: its sprite, name, display level, attack
 * description, and skill name and description. It also keeps the tower shown until Close clears
 * it.
 */
using UnityEngine.UI;

namespace MTD.Views
{
    /// <summary>
    /// Info card of the tower tapped in edit mode; CurrentTowerView is the tower shown, or null
    /// while the card is closed.
    /// </summary>
    public class TowerInfoView : BasePanelView
    {
        public TowerView CurrentTowerView { get; set; }
        public Image TowerImage;
        public Text TowerNameText;
        public Text TowerLevelText;
        public Text AttackDescriptionText;
        public Text SkillNameText;
        public Text SkillDescriptionText;

        public void Init(TowerView towerView)
        {
            RefreshLanguage();
            // Stored before the fields are filled and stays set until Close.
            CurrentTowerView = towerView;
            var userTower = towerView.UserTower;
            TowerImage.sprite = ViewManager.GetTowerSprite(userTower);
            TowerNameText.text = UserService.GetTowerText("Name", userTower.TowerId);
            // Uses CorrectLevel, the tower's displayed level.
            TowerLevelText.text = UserService.GetUIText("LevelText") + " " + userTower.CorrectLevel;
            AttackDescriptionText.text = ViewManager.GetTowerAttackDescription(userTower);
            SkillNameText.text = ViewManager.GetTowerSkillName(userTower);
            SkillDescriptionText.text = ViewManager.GetTowerSkillDescription(userTower);
        }

        public override void Close()
        {
            // Cleared before the base close runs, so the card never keeps pointing at a tower
            // after it closes.
            CurrentTowerView = null;
            base.Close();
        }
    }
}
