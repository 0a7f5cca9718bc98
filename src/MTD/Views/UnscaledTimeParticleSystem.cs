using UnityEngine;

namespace MTD.Views
{
	/// <summary>
	/// A particle system that keeps playing in unscaled time, for panels shown while the game is
	/// paused.
	/// </summary>
	public class UnscaledTimeParticleSystem : MonoBehaviour
	{
		public ParticleSystem ParticleSystem;

		public void Update()
		{
			ParticleSystem.Simulate(Time.unscaledDeltaTime, true, false);
		}
	}
}
