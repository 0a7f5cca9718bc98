using System;
using System.Collections.Generic;
using MTD.Business;
using UnityEngine.UI;

namespace MTD.Views
{
    /// <summary>
    /// Element boss meeting: the player fills the attack slots with the element skills (one skill
    /// may fill several slots); the full list goes to the callback.
    /// </summary>
    public class ChooseSkillPanelView : BasePausePanelView
    {
        public const int SlotCount = 3;

        public Text BossElementText;
        public List<Image> SlotIconList = new List<Image>();
        private Action<List<int>> _callback;
        private List<int> _skillIds = new List<int>();

        public void Init(string element, Action<List<int>> callback)
        {
            RefreshLanguage();
            _callback = callback;
            _skillIds = new List<int>();
            BossElementText.text = UserService.GetUIText(element + "Text");
            UpdateSlots();
        }

        /// <summary>
        /// Each skill button passes its skill id: FireDamageBuff, LightningDamageBuff or
        /// IceDamageBuff.
        /// </summary>
        public void OnSkillButtonClick(int playerSkillId)
        {
            if (_skillIds.Count >= SlotCount)
            {
                return;
            }

            SoundManager.PlayButtonGeneral();
            _skillIds.Add(playerSkillId);
            UpdateSlots();
            if (_skillIds.Count == SlotCount)
            {
                var cb = _callback;
                _callback = null;
                Close();
                cb(_skillIds);
            }
        }

        private void UpdateSlots()
        {
            for (int i = 0; i < SlotIconList.Count; i++)
            {
                SlotIconList[i].gameObject.SetActive(i < _skillIds.Count);
                if (i < _skillIds.Count)
                {
                    SlotIconList[i].sprite = ViewManager.UIAtlas.GetSprite(UserService.GetPlayerSkill(_skillIds[i]).Icon);
                }
            }
        }
    }
}
