/*
 * One cell in the evolve grid: it shows a tower group's sprite and evolve state, and passes clicks
 * on owned groups to a callback supplied by the owning panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MTD.Business;

namespace MTD.Views
{
    public class TowerGachaEvolveElementView : BaseElementView
    {
        public Image ImageTower;
        public GameObject ReadyText;
        public GameObject ImageSpotLight;
        public GameObject ImageSpotLightShadow;
        public GameObject BtnSelf;
        public GameObject ImageComplete;
        
        private UserTowerGroup _userTowerGroup;
        private Action<TowerGachaEvolveElementView> _cb;

        public void Init(UserTowerGroup utg, Action<TowerGachaEvolveElementView> cb)
        {
            _cb = cb;
            UpdateUI(utg);
        }

        public UserTowerGroup UserTowerGroup
        {
            get
            {
                return _userTowerGroup;
            }
        }

        /// <summary>
        /// Can be called again with a different group, because the grid reassigns groups to cells
        /// by their sorted position.
        /// </summary>
        public void UpdateUI(UserTowerGroup utg)
        {
            _userTowerGroup = utg;
            ImageTower.sprite = ViewManager.GetTowerSprite(_userTowerGroup);
            ImageTower.SetNativeSize();

            // Evolvable groups get the spotlight and full color. Otherwise the tower is tinted
            // gray if owned and black if not, and the complete badge shows once no evolution is
            // left.
            if (UserService.CanEvolve(_userTowerGroup))
            {
                ReadyText.SetActive(true);
                ImageSpotLight.SetActive(true);
                ImageSpotLightShadow.SetActive(false);
                ImageComplete.SetActive(false);
                ImageTower.color = Color.white;
            }
            else
            {
                ReadyText.SetActive(false);
                ImageSpotLight.SetActive(false);
                ImageSpotLightShadow.SetActive(true);
                if (_userTowerGroup.IsOwned)
                {
                    ImageTower.color = Color.gray;
                }
                else
                {
                    ImageTower.color = Color.black;
                }
                ImageComplete.SetActive(!_userTowerGroup.HaveEvolution);
            }

            RefreshLanguage();
        }

        public void OnBtnSelfClick()
        {
            // Unowned groups ignore the click, so the callback fires only for towers the user
            // owns.
            if (_cb != null && _userTowerGroup.IsOwned)
            {
                _cb(this);
            }
        }
    }
}
