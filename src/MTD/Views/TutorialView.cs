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
        /// A wave that waits for its tutorial starts the first step of its chain not yet done
        /// (the chain of wave 11 is the skill upgrade); with the chain done, the wave starts.
        /// </summary>
        void OnGameActionTypeChanged()
        {
            if (UserService.UserData.ActionType == GameActionType.WaitForStart)
            {
                int wave = UserService.UserData.CurrentWave;
                string chain = wave == 11 ? "UpgradeSkill" : "Wave" + wave;
                string step = Steps.FirstOrDefault(x => Chain(x) == chain && !UserService.IsTutorialFinished(x));
                if (step == null)
                {
                    UserService.UpdateGameAction(GameActionType.WaveActive);
                }
                else
                {
                    UserService.CheckStartTutorial(step);
                }
            }
        }

        void OnTutorialChanged(UserTutorial userTutorial)
        {
            int index = System.Array.IndexOf(Steps, userTutorial.TutorialName);
            if (userTutorial.ActionType == TutorialActionType.Finished && !userTutorial.TutorialName.EndsWith("LikeBubble") && index + 1 < Steps.Length
                && Chain(Steps[index + 1]) == Chain(userTutorial.TutorialName))
            {
                UserService.CheckStartTutorial(Steps[index + 1]);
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
