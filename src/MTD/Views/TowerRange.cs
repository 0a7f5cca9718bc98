using UnityEngine;

namespace MTD.Views
{
	/// <summary>
	/// The circle showing a tower's reach; MapView hides it by deactivating it.
	/// </summary>
	public class TowerRange : MonoBehaviour
	{
		/// <summary>
		/// radius is in range units, 66.5 world units each, as the towers measure their reach.
		/// </summary>
		public void DisplayTowerRange(Vector3 position, float radius)
		{
			gameObject.SetActive(true);
			transform.position = position;
			transform.localScale = Vector3.one * radius * 66.5f;
		}
	}
}
