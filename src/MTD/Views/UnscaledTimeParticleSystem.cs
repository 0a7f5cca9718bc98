using UnityEngine;

namespace MTD.Views
{
	/// <summary>
	/// Marks a particle effect of a panel shown while the game is paused (the glow dot of the tower
	/// collection); the panel only shows and hides it, and the engine draws it.
	/// </summary>
	public class UnscaledTimeParticleSystem : MonoBehaviour
	{
	}
}
