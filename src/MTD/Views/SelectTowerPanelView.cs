/*
 * Lists every tower group the user has as a pickable row for one target slot and assigns the
 * chosen group to that slot. Init reuses the row already built for a tower id or instantiates a
 * new one, orders rows by rarity, scrolls to the top and advances the slot-selection tutorial
 * step. Each row calls back into SelectUserTower, which assigns the tower, closes the panel, opens
 * the matching tower's info and moves the tutorial on. Rows stay in List across openings; Close
 * drops only their subscriptions.
 */
using System.Collections.Generic;
using System.Linq;
using MTD;
using MTD.Business;
using UnityEngine;
using UnityEngine.UI;


namespace MTD.Views
{
    public class SelectTowerPanelView : BasePanelView
    {
        public LayoutGroup SelectTowerElementGrid;
        public GameObject SelectTowerElementPrefab;
        
        public List<SelectTowerElementView> List = new List<SelectTowerElementView>();

        public UserTowerSlot TargetUserTowerSlot { get; set; }

        public void Init(UserTowerSlot targetUserTowerSlot)
        {
            // Turned off here and back on in Close, so the two calls must stay paired.
            PopoverManager.TurnOnTowerPopoverParent(false);
            
            TargetUserTowerSlot = targetUserTowerSlot;
            
            var index = 0;

            // The sibling index follows this sort, so the grid shows rows in rarity order no
            // matter when each row was first created.
            foreach (var userTowerGroup in UserService.UserTowerGroupDictionary.Values.OrderBy(x=> CommonUIFunction.SortByRarity(x.Rarity)))
            {
                var elementView = List.FirstOrDefault(x => x.CurrentTowerId == userTowerGroup.TowerId);
                if (elementView == null)
                {
                    elementView = CreateElementView(userTowerGroup);
                    List.Add(elementView);
                }
                else
                {
                    // The diffTower flag is recomputed on every opening, because the target slot
                    // and the group in it can differ from the last opening.
                    elementView.Init(userTowerGroup, userTowerGroup != TargetUserTowerSlot.UserTowerGroup, SelectUserTower);
                }
                elementView.transform.SetSiblingIndex(index);
                index++;
            }
            var scrollContent = GetComponentInChildren<VerticalLayoutGroup>().GetComponent<RectTransform>();
            scrollContent.anchoredPosition = new Vector2(scrollContent.anchoredPosition.x, 0);
            RefreshLanguage();      
            
            // Only one tutorial branch runs: opening the panel ends the Wave1 or Wave3
            // slot-selection step and starts the matching assign step, and only the Wave1 branch
            // tracks an event.
            if (UserService.IsTutorialStarted("Wave1SelectTowerSlot"))
            {
                TrackEventService.TrackEvent("funnel_a_08_tapemptyspot");
                
                UserService.CheckFinishTutorial("Wave1SelectTowerSlot");
                UserService.CheckStartTutorial("Wave1AssignTower");
            }
            else if (UserService.IsTutorialStarted("Wave3SelectTowerSlot"))
            {
                UserService.CheckFinishTutorial("Wave3SelectTowerSlot");
                UserService.CheckStartTutorial("Wave3AssignTower");
            }
        }

        public SelectTowerElementView CreateElementView(UserTowerGroup userTowerGroup)
        {
            var go = Instantiate(SelectTowerElementPrefab);
            go.transform.SetParent(SelectTowerElementGrid.transform);
            // SetParent keeps the world transform by default, which can change localScale, so the
            // scale is forced back to one.
            go.transform.localScale = Vector3.one;
            var elementView = go.GetComponent<SelectTowerElementView>();
            elementView.Init(userTowerGroup, userTowerGroup != TargetUserTowerSlot.UserTowerGroup, SelectUserTower);
            return elementView;
        }

        public override void Close()
        {
            foreach(var view in List)
            {
                view.ClearDisposables();
            }
            
            base.Close();
            PopoverManager.TurnOnTowerPopoverParent(true);
        }

        void SelectUserTower(UserTowerGroup userTowerGroup)
        {
            UserService.AssignTower(userTowerGroup, TargetUserTowerSlot);
            Close();

            // First throws if no tower view holds the group's current tower, so the assigned tower
            // must already have a view in the tower list.
            ViewManager.TowerListView.TowerViewList.First(x => x.UserTower == userTowerGroup.CurrentUserTower).CheckOpenTowerInfo();
            
            // As in Init, at most one branch runs: the assign step of Wave1 or Wave3 is finished
            // and its close-edit step is started.
            if (UserService.IsTutorialStarted("Wave1AssignTower"))
            {
                TrackEventService.TrackEvent("funnel_a_09_tapslimey");
                UserService.CheckFinishTutorial("Wave1AssignTower");
                UserService.CheckStartTutorial("Wave1CloseEdit");
            }
            else if(UserService.IsTutorialStarted("Wave3AssignTower"))
            {
                TrackEventService.TrackEvent("funnel_a_18_tapmocha");
                
                UserService.CheckFinishTutorial("Wave3AssignTower");
                UserService.CheckStartTutorial("Wave3CloseEdit");
            }
            
            ViewManager.MainMenuView.UpdateEditModeText();
        }

        public override void RefreshLanguage()
        {
            foreach(var view in List)
            {
                view.RefreshLanguage();
            }

            base.RefreshLanguage();
        }
    }
}
