/*
 * Each frame a ray from the origin picks at most one focused object, which gets OnFocus and later
 * OnLoseFocus through IFocusable. The interact and take input events then act on whatever that
 * frame's focus is, without a new raycast. The three current* fields are only changed together in
 * SetFocus and ClearFocus, so the focused object is always either a takeable or an interactable,
 * never both. Disabling the component unsubscribes from input and clears focus, so no outline is
 * left on.
 */
using Brisatix.Controls;
using UnityEngine;

namespace Brisatix.Interaction
{
    // Erkennt per Raycast ein IInteractable oder ITakeable vor der Kamera/dem Spieler
    // und feuert dessen Interaktion, wenn der Spieler die Interact-Aktion drückt.
    public class PlayerInteractor : MonoBehaviour
    {
        [Header("Erkennung")]
        [SerializeField] private float interactionDistance = 3f;
        /// <summary>
        /// ~0 sets every bit, so every layer is tested.
        /// </summary>
        [SerializeField] private LayerMask interactableLayer = ~0;
        [Tooltip("Optional: falls der Raycast nicht von diesem Transform, sondern z.B. von der Kamera ausgehen soll.")]
        [SerializeField] private Transform interactionOrigin;

        [Header("Referenzen")]
        [SerializeField] private PlayerInputHandler input;

        public IFocusable CurrentFocusable => currentFocusable;
        private IFocusable currentFocusable;
        private IInteractable currentInteractable;
        private ITakeable currentTakeable;
        private Transform originTransform;

        private void Awake()
        {
            // The origin is fixed here, so assigning interactionOrigin later does not move the
            // ray.
            originTransform = interactionOrigin != null ? interactionOrigin : transform;

            if (input == null)
            {
                input = GetComponentInParent<PlayerInputHandler>();
            }

            if (input == null)
            {
                Debug.LogWarning($"PlayerInteractor: Kein PlayerInputHandler gefunden.", this);
            }
        }

        private void OnEnable()
        {
            if (input != null)
            {
                input.InteractPerformed += HandleInteractPerformed;
                input.TakePerformed += HandleTakePerformed;
            }
        }

        private void OnDisable()
        {
            if (input != null)
            {
                input.InteractPerformed -= HandleInteractPerformed;
                input.TakePerformed -= HandleTakePerformed;
            }

            ClearFocus();
        }

        private void Update()
        {
            UpdateFocus();
        }

        private void UpdateFocus()
        {
            // Trigger colliders count as hits. Only the nearest hit is checked, so a closer
            // collider without either interface clears focus.
            if (Physics.Raycast(
                    originTransform.position,
                    originTransform.forward,
                    out RaycastHit hit,
                    interactionDistance,
                    interactableLayer,
                    QueryTriggerInteraction.Collide
                ))
            {
                // GetComponentInParent also checks the collider's own object. If both interfaces
                // are found, the takeable wins.
                ITakeable takeable = hit.collider.GetComponentInParent<ITakeable>();
                if (takeable != null)
                {
                    SetFocus(null, takeable);
                }
                else
                {
                    IInteractable interactable = hit.collider.GetComponentInParent<IInteractable>();
                    if (interactable != null)
                    {
                        SetFocus(interactable, null);
                    }
                    else
                    {
                        ClearFocus();
                    }
                }
            }
            else
            {
                ClearFocus();
            }
        }

        private void SetFocus(IInteractable interactable, ITakeable takeable)
        {
            // The cast gives ?? a common type. With both arguments null, newFocus is null.
            IFocusable newFocus = interactable ?? (IFocusable)takeable;

            // Returning on the same object keeps OnFocus from running again every frame.
            if (ReferenceEquals(newFocus, currentFocusable))
            {
                return;
            }

            // The old object loses its outline before the new one gets it.
            currentFocusable?.OnLoseFocus();

            currentFocusable = newFocus;
            currentInteractable = interactable;
            currentTakeable = takeable;

            currentFocusable?.OnFocus();
        }

        private void ClearFocus()
        {
            if (currentFocusable == null)
            {
                return;
            }

            currentFocusable.OnLoseFocus();
            currentFocusable = null;
            currentInteractable = null;
            currentTakeable = null;
        }

        private void HandleInteractPerformed()
        {
            currentInteractable?.Interact(gameObject);
        }

        private void HandleTakePerformed()
        {
            // A taken item deactivates itself, after which the ray no longer hits it and focus
            // clears.
            currentTakeable?.Take(gameObject);
        }

        private void OnDrawGizmosSelected()
        {
            // The origin is worked out again here because Awake may not have run in the editor.
            Transform origin = interactionOrigin != null ? interactionOrigin : transform;
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(origin.position, origin.position + origin.forward * interactionDistance);
        }
    }
}
