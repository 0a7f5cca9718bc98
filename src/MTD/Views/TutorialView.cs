using System.Linq;
using Melsatra;
using MTD.Business;
using UnityEngine.UI;

namespace MTD.Views
{
    /// <summary>
    /// The tutorial's speech bubbles. A started bubble or light-bulb step shows its text until the
    /// player taps it. A finished step starts the next step of its chain, but a like bubble ends
    /// the chain; a wave that waits for its tutorial (WaitForStart) starts its chain.
    /// </summary>
    public class TutorialView : BaseUIView
    {
        public Button BubbleButton;
        public Text BubbleText;
        // The orb the orb steps point at: it opens the summon panel, whose Init finishes the step.
        public Button OrbButton;

        // The steps in their order, which is also the order of their RequireTutorialName chain.
        static readonly string[] Steps = typeof(Tutorial).GetFields().Select(x => (string)x.GetValue(null)).ToArray();

        string _bubbleStep;

        public void Init()
        {
            foreach (UserTutorial userTutorial in UserService.UserTutorialDict.Values)
            {
                UserTutorial tutorial = userTutorial;
                AddDisposable(PropertyWeakSubscription.Subscribe(tutorial, () => tutorial.ActionType, () => OnTutorialChanged(tutorial)));
            }
            UserData userData = UserService.UserData;
            AddDisposable(PropertyWeakSubscription.Subscribe(userData, () => userData.ActionType, OnGameActionTypeChanged));
            UpdateBubble();
        }

        /// <summary>
        /// A wave that waits for its tutorial starts the first step not yet done; the skill
        /// upgrade lesson waits for wave 11. The skill lesson of wave 2, which an enemy at
        /// Waypoint_9 starts during that wave, runs in a later wave when no enemy went that way:
        /// its cast needs a running wave. With nothing left to do, the wave starts.
        /// </summary>
        void OnGameActionTypeChanged()
        {
            if (UserService.UserData.ActionType == GameActionType.WaitForStart)
            {
                string step = Steps.FirstOrDefault(x => !UserService.IsTutorialFinished(x));
                if (step != null && (Chain(step) == "UpgradeSkill" && UserService.UserData.CurrentWave != 11
                    || step == Tutorial.Wave2ExclamationBubble && UserService.UserData.CurrentWave == 2))
                {
                    step = null;
                }
                if (step == null || step == Tutorial.Wave2ExclamationBubble)
                {
                    UserService.UpdateGameAction(GameActionType.WaveActive);
                }
                if (step != null)
                {
                    UserService.CheckStartTutorial(step);
                }
            }
        }

        /// <summary>
        /// A finished step starts the next one of its chain; the last step of a lesson finished
        /// while a wave waits lets the waiting wave go on with what comes next (a like bubble's
        /// wave is started by UserService once the step is finished), and the HUD shows the
        /// buttons the finished tutorial unlocks.
        /// </summary>
        void OnTutorialChanged(UserTutorial userTutorial)
        {
            int index = System.Array.IndexOf(Steps, userTutorial.TutorialName);
            if (userTutorial.ActionType == TutorialActionType.Finished && !userTutorial.TutorialName.EndsWith("LikeBubble") && index + 1 < Steps.Length
                && Chain(Steps[index + 1]) == Chain(userTutorial.TutorialName))
            {
                UserService.CheckStartTutorial(Steps[index + 1]);
            }
            else if (userTutorial.ActionType == TutorialActionType.Finished)
            {
                if (!userTutorial.TutorialName.EndsWith("LikeBubble"))
                {
                    OnGameActionTypeChanged();
                }
                ViewManager.HUDView.UpdateUIContainer();
            }
            UpdateBubble();
        }

        // "Wave1", "Wave2", "Wave3" or "UpgradeSkill".
        static string Chain(string step)
        {
            return step.StartsWith("Wave") ? step.Substring(0, 5) : "UpgradeSkill";
        }

        void UpdateBubble()
        {
            _bubbleStep = Steps.FirstOrDefault(x => (x.EndsWith("Bubble") || x.EndsWith("LightBulb") || x == Tutorial.Wave1RestoreObstacle) && UserService.IsTutorialStarted(x));
            BubbleButton.gameObject.SetActive(_bubbleStep != null);
            BubbleText.text = _bubbleStep == null ? string.Empty : UserService.GetUIText(_bubbleStep);
            OrbButton.gameObject.SetActive(UserService.IsTutorialStarted(Tutorial.Wave1OrbButton) || UserService.IsTutorialStarted(Tutorial.Wave3OrbButton));
        }

        public void OnOrbButtonClick()
        {
            SoundManager.PlayOpenTowerGachaPanel();
            ViewManager.TowerGachaPanelView.Show(true);
            ViewManager.TowerGachaPanelView.Init(true);
        }

        public void OnBubbleButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            UserService.CheckFinishTutorial(_bubbleStep);
        }
    }
}
