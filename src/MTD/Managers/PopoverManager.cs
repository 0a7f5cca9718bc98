using System;
using System.Collections;
using MTD.Views;
using UnityEngine;

namespace MTD.Managers
{
    /// <summary>
    /// Makes the UI popovers that follow world objects (tower and player) and the small UI
    /// effects. Tower popovers sit under their own parent so they can be hidden together.
    /// </summary>
    public class PopoverManager : MonoBehaviour
    {
        public GameObject TowerPopoverPrefab;
        public GameObject PlayerPopoverPrefab;
        public GameObject TowerLevelUpEffectPrefab;
        public GameObject EarnGemEffectPrefab;
        public Transform TowerPopoverParent;
        public Transform PopoverParent;
        /// <summary>
        /// Where the earned gems fly to (the gem counter).
        /// </summary>
        public Transform EarnGemTarget;

        GameObject Spawn(GameObject prefab, Transform parent)
        {
            GameObject go = Instantiate(prefab);
            go.transform.SetParent(parent, false);
            go.SetActive(true);
            return go;
        }

        public TowerPopover SpawnTowerPopover()
        {
            return Spawn(TowerPopoverPrefab, TowerPopoverParent).GetComponent<TowerPopover>();
        }

        public PlayerPopover SpawnPlayerPopover()
        {
            return Spawn(PlayerPopoverPrefab, PopoverParent).GetComponent<PlayerPopover>();
        }

        public void SpawnTowerLevelUpEffect(Transform parent)
        {
            StartCoroutine(DestroyLater(Spawn(TowerLevelUpEffectPrefab, parent), 1f));
        }

        IEnumerator DestroyLater(GameObject effect, float seconds)
        {
            yield return new WaitForSecondsRealtime(seconds);
            Destroy(effect);
        }

        public void TurnOnTowerPopoverParent(bool on)
        {
            TowerPopoverParent.gameObject.SetActive(on);
        }

        /// <summary>
        /// Up to five gems fly from the position to the gem counter, one after another, on
        /// unscaled time.
        /// </summary>
        public void UIEarnGemEffect(Vector3 position, int amount, Transform parent)
        {
            int count = Math.Max(1, Math.Min(amount, 5));
            for (int i = 0; i < count; i++)
            {
                StartCoroutine(FlyGem(Spawn(EarnGemEffectPrefab, parent), position, i * 0.1f));
            }
        }

        IEnumerator FlyGem(GameObject gem, Vector3 from, float delay)
        {
            gem.transform.position = from;
            yield return new WaitForSecondsRealtime(delay);
            const float duration = 0.5f;
            for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
            {
                gem.transform.position = from + (EarnGemTarget.position - from) * (t / duration);
                yield return null;
            }
            Destroy(gem);
        }
    }
}
