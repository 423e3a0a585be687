/*
 * Base for highlightable objects the player can use; public Interact forwards to subclass
 * OnInteract, and subclasses must supply ResetState.
 */
using UnityEngine;

namespace Brisatix.Interaction
{
    public abstract class InteractableBase : HighlightableBase, IInteractable
    {
        public void Interact(GameObject interactor) => OnInteract(interactor);

        protected abstract void OnInteract(GameObject interactor);

        public abstract void ResetState();
    }
}
