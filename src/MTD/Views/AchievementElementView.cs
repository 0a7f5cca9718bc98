/*
 * Shows one achievement row: icon, localized name and description, reward amount, a progress bar
 * and a claim button. Init fills the fixed parts and calls Resubscribe, which watches the user
 * achievement's Amount so UpdateDisplay runs on every change and once right away. Claiming pays
 * the reward, collects it, drops the subscription and then either re-inits the row for the
 * achievement now attached or hides it. Subscriptions accumulate in the base class's disposables,
 * so they must be cleared before Resubscribe runs again.
 */
using UnityEngine;
using UnityEngine.UI;
using Melsatra;
using MTD.Business;
using MTD.Managers;

namespace MTD.Views
{
    public class AchievementElementView : BaseElementView
    {
        public Image AchievementIcon;
        public Text AchievementNameText;
        public Text AchievementDescriptionText;
        public GameObject RewardContainer;
        public Text RewardAmountText;
        public Button RewardButton;
        public Image AmountProgress;
        public Text AmountText;

        public UserAchievement UserAchievement { get; set; }

        public void Init(UserAchievement userAchievement)
        {
            // Caches the parent scroll rect before the row is used, so the base class's visibility
            // poll has something to measure against.
            UpdateScrollRect();
            UserAchievement = userAchievement;
            AchievementIcon.sprite = ViewManager.IconAtlas.GetSprite(UserAchievement.Achievement.Icon);
            AchievementIcon.SetNativeSize();
            AchievementNameText.text = UserService.GetOtherText("AchievementName", UserAchievement.AchievementId);
            AchievementDescriptionText.text = UserService.GetOtherText("AchievementDescription", UserAchievement.AchievementId);
            RewardAmountText.text = UserAchievement.Achievement.RewardCurrencyAmount.ToString();
            Resubscribe();
        }

        public void Resubscribe()
        {
            // Each call adds another subscription; callers clear the old ones first, as
            // OnRewardButtonClick and the panel's Close do.
            AddDisposable(PropertyWeakSubscription.Subscribe<UserAchievement, long>(UserAchievement, () => UserAchievement.Amount, OnAmountChanged));

            // Syncs the display immediately instead of waiting for the first change.
            OnAmountChanged();
        }

        public void ScrollToPosition()
        {
            // Layout is rebuilt first so the positions read below reflect the current row
            // arrangement.
            Canvas.ForceUpdateCanvases();
            RectTransform contentTransform = GetComponentInParent<VerticalLayoutGroup>().GetComponent<RectTransform>();
            ScrollRect scrollRect = GetComponentInParent<ScrollRect>();
            scrollRect.StopMovement();
            // Moves the content by the row's distance from the content origin minus 75: with
            // content at y 0 and this row at y -500 in scroll-rect space, contentPos is 0 + 500 -
            // 75 = 425.
            float contentPos = scrollRect.transform.InverseTransformPoint(contentTransform.position).y - scrollRect.transform.InverseTransformPoint(transform.position).y - 75;
            contentTransform.anchoredPosition = new Vector2(contentTransform.anchoredPosition.x, contentPos);
        }

        public void OnAmountChanged()
        {
            UpdateDisplay();
        }

        void UpdateDisplay()
        {
            AmountText.text = Converters.ShortenNumberText(UserAchievement.Amount) + "/" + Converters.ShortenNumberText(UserAchievement.Achievement.Amount);
            // For example, 250 of 1000 fills a quarter; Image clamps the fill to 0..1, so an
            // amount past the target shows a full bar.
            AmountProgress.fillAmount = (float)UserAchievement.Amount / (float)UserAchievement.Achievement.Amount;
            var shouldShow = UserService.CanCollectUserAchievementReward(UserAchievement);
            RewardButton.gameObject.SetActive(shouldShow);
        }

        public void OnRewardButtonClick()
        {
            SoundManager.PlayButtonGeneral();
            // Eligibility is checked again here rather than relying on the button being visible.
            if (UserService.CanCollectUserAchievementReward(UserAchievement))
            {
                // Read before CollectUserAchievementReward, which may move the row on to another
                // achievement.
                int amount = UserAchievement.Achievement.RewardCurrencyAmount;
                PopoverManager.UIEarnGemEffect(RewardButton.transform.position, amount, ViewManager.AchievementPanelView.transform);
                UserService.EarnCurrency(UserAchievement.Achievement.RewardCurrencyType, amount);
                UserService.CollectUserAchievementReward(UserAchievement);
                // The row moves on to the next tier, or leaves the list after the last one.
                ClearDisposables();
                if (UserAchievement.Achievement != null)
                {
                    Init(UserAchievement);
                }
                gameObject.SetActive(UserAchievement.Achievement != null);
            }
        }

        public override void RefreshLanguage()
        {
            AchievementNameText.text = UserService.GetOtherText("AchievementName", UserAchievement.AchievementId);
            AchievementDescriptionText.text = UserService.GetOtherText("AchievementDescription", UserAchievement.AchievementId);
            base.RefreshLanguage();
        }
    }
}
