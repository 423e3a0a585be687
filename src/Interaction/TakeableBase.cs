/*
 * Base for items the player can pick up. It holds the spawn offsets that ItemSpawner reads and an
 * ItemId shared by every instance of a prefab, which round-end checkers compare. Take runs the
 * subclass's OnTake, announces the item through Core.GameEvents.RaiseItemTaken, then deactivates
 * the object after hideDelay. hideCoroutine stays set until the object is hidden, so further takes
 * are ignored during that delay.
 */
using System.Collections;
using UnityEngine;

namespace Brisatix.Interaction
{
    public abstract class TakeableBase : HighlightableBase, ITakeable
    {
        [Header("Spawn-Daten (Prefab)")]
        [Tooltip("Positions-Offset relativ zum Spawnpoint, mit dem dieses Objekt in der Welt platziert wird.")]
        [SerializeField] private Vector3 spawnOffsetPosition;

        [Tooltip("Rotations-Offset (Euler) relativ zum Spawnpoint.")]
        [SerializeField] private Vector3 spawnOffsetRotationEuler;

        [Header("Identifikation")]
        [Tooltip("Eindeutige, prefab-weit gleiche ID (z.B. für Achievements). Wird automatisch generiert, nicht manuell setzen.")]
        [SerializeField] private string itemId;
        public Vector3 SpawnOffsetPosition => spawnOffsetPosition;

        public Vector3 SpawnOffsetRotationEuler => spawnOffsetRotationEuler;

        /// <summary>
        /// Eindeutige, prefab-weit gleiche ID (z.B. für Achievements).
        /// </summary>
        public string ItemId => itemId;

        [Header("Take Settings")]
        [SerializeField] private float hideDelay;
        [SerializeField] private AudioClip takeSFX;
        public AudioClip TakeSFX => takeSFX;

        private Coroutine hideCoroutine;

        private void OnValidate()
        {
            // The editor calls this when the component is added to the prefab; copies made by
            // Instantiate keep the id.
            if (string.IsNullOrEmpty(itemId))
            {
                itemId = System.Guid.NewGuid().ToString();
            }
        }

        public void Take(GameObject interactor)
        {
            if (hideCoroutine != null)
            {
                // A second Take while the item is hiding raises no event and runs no effect.
                return;
            }

            OnTake(interactor);
            // Raised before deactivation, so listeners still see an active object.
            Core.GameEvents.RaiseItemTaken(this);

            hideCoroutine = StartCoroutine(DisableCoroutine()); 
        }

        private IEnumerator DisableCoroutine()
        {
            if(hideDelay <= 0f) // delay not needed
            {
                // A zero or negative delay still waits one frame before hiding.
                yield return null; // wait one frame
            }
            else
            {
                yield return new WaitForSeconds(hideDelay);
            }
            
            // The object is deactivated, not destroyed, so ItemSpawner.Cleanup can still destroy
            // it later.
            gameObject.SetActive(false);
            // Clearing the handle lets the item be taken again if it is reactivated.
            hideCoroutine = null;
        }

        protected abstract void OnTake(GameObject interactor);
    }
}
