using UnityEngine;

namespace MTD.Views
{
	/// <summary>
	/// The speech bubble over the player (the smirk after a won wave), kept over the player.
	/// </summary>
	public class PlayerPopover : MonoBehaviour
	{
		public CanvasGroup SmirkBubble;

		private PlayerView _playerView;

		public void AssignPlayerView(PlayerView playerView)
		{
			_playerView = playerView;
			SmirkBubble.alpha = 0f;
		}

		public void LateUpdate()
		{
			if (_playerView != null)
			{
				transform.position = _playerView.transform.position;
			}
		}
	}
}
