/*
 * Turns "an item of a given prefab was taken" into a round result. The asset passes the prefab's
 * ItemId and the chosen result to a plain checker object. Between Initialize and Deinitialize the
 * checker listens to Core.GameEvents.ItemTaken and raises RoundEndTriggered when the ids match.
 * Matching by id rather than by reference means any spawned copy of the prefab counts.
 */
using Brisatix.Interaction;
using UnityEngine;

namespace Brisatix.GameLoop
{
    [CreateAssetMenu(fileName = "NewItemPickupRoundEndCondition", menuName = "Rounds/Conditions/Item Pickup")]
    public class ItemPickupRoundEndCondition : RoundEndCondition
    {
        [Tooltip("Referenz auf das Take-Item-PREFAB (nicht auf ein Szenen-Objekt).")]
        [SerializeField] private TakeableBase itemPrefab;

        [SerializeField] private RoundResult result;

        public override IRoundEndChecker CreateChecker()
        {
            // A null prefab gives a null id, and the checker then never fires.
            return new ItemPickupRoundEndChecker(itemPrefab != null ? itemPrefab.ItemId : null, result);
        }
    }

    public class ItemPickupRoundEndChecker : IRoundEndChecker
    {
        public event System.Action<RoundResult> RoundEndTriggered;

        private readonly string itemId;
        private readonly RoundResult result;

        public ItemPickupRoundEndChecker(string itemId, RoundResult result)
        {
            this.itemId = itemId;
            this.result = result;
        }

        public void Initialize()
        {
            // The static event keeps this checker referenced until Deinitialize removes the
            // handler.
            Core.GameEvents.ItemTaken += HandleItemTaken;
        }

        public void Deinitialize()
        {
            Core.GameEvents.ItemTaken -= HandleItemTaken;
        }

        private void HandleItemTaken(ITakeable item)
        {
            if (string.IsNullOrEmpty(itemId))
            {
                return;
            }

            if (item == null || item.ItemId != itemId)
            {
                return;
            }

            // Fires on every matching take while subscribed, not only the first.
            RoundEndTriggered?.Invoke(result);
        }
    }
}
