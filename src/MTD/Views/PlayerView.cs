/*
 * Drives the player character's animations and its speech-bubble popover. Init starts the idle
 * loop, or the chest-throw intro while the Wave3LikeBubble tutorial is unfinished. It routes
 * animator events to OnPlayerAnimatorEvent, which casts the player skill or places the treasure
 * chest. The smirk bubble coroutine shows and hides the popover's bubble and then completes the
 * wave through UserService.
 */
using DG.Tweening;
using MTD.Business;
using System.Collections;
using UnityEngine;

namespace MTD.Views
{
	public class PlayerView : BaseView
	{
		#region Public data members
		public PlayerAnimator PlayerAnimator;
		#endregion /Public data members

		#region Private data members
		private PlayerPopover _playerPopover;
		#endregion

		#region Init methods
		public void Init()
		{
			PlayerAnimator.InitWithAnimation("Idle");
			if (!UserService.IsTutorialFinished(Tutorial.Wave3LikeBubble))
			{
				PlayerAnimator.StopAnimation();
				PlayerAnimator.PlayAnimation("ChestTransitionIn");
				PlayerAnimator.AppendAnimation("ChestThrow");
				PlayerAnimator.AppendAnimation("Idle", true);
			}
			PlayerAnimator.FlipAnimation(true);
			PlayerAnimator.SetEventCallback(OnPlayerAnimatorEvent);

			// The popover is only spawned here, so SmirkBubbleAnimation needs Init to have run
			// first.
			_playerPopover = PopoverManager.SpawnPlayerPopover();
			_playerPopover.AssignPlayerView(this);
		}
		#endregion /Init methods

		#region Public methods
		public void ShowSmirkBubble()
		{
			StartCoroutine(SmirkBubbleAnimation());
		}

		public IEnumerator SmirkBubbleAnimation()
		{
			_playerPopover.SmirkBubble.alpha = 0.0f;
			_playerPopover.SmirkBubble.transform.localScale = Vector3.one * 0.5f;

			// The tweens use SetUpdate(true) to run on unscaled time, while the WaitForSeconds
			// pauses below use scaled time and stop while the game is paused.
			_playerPopover.SmirkBubble.transform.DOScale(1.0f, 0.4f).SetEase(Ease.OutBack).SetUpdate(true);
			_playerPopover.SmirkBubble.DOFade(1.0f, 0.4f).SetEase(Ease.OutBack).SetUpdate(true);
			SoundManager.Play("sfx_emoji");

			yield return new WaitForSeconds(2.0f);

			_playerPopover.SmirkBubble.transform.DOScale(0.5f, 0.4f).SetEase(Ease.OutBack).SetUpdate(true);
			_playerPopover.SmirkBubble.DOFade(0.0f, 0.4f).SetEase(Ease.OutBack).SetUpdate(true);

			yield return new WaitForSeconds(0.5f);

			// The wave completes only after the bubble has faded out, about 2.5 seconds of game
			// time after it appeared.
			UserService.CompleteWave();
		}

		public void OnPlayerAnimatorEvent(string eventName)
		{
			switch (eventName)
			{
				case "skill_attack":
					ViewManager.MapView.CastPlayerSkill();
					break;
				case "chest_throw":
					ViewManager.MapView.PlayTreasureChestAnimation("TransitionIn");
					SoundManager.Play("sfx_place_treasure_box");
					UserService.CheckStartTutorial(Tutorial.Wave1Bubble);
					break;
			}
		}
		#endregion /Public methods

		public void OnDestroy()
		{
			// Disposes the subscriptions held through the base view.
			ClearDisposables();
		}
	}
}
