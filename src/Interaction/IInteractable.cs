/*
 * A focusable object that reacts to the interact input, such as a cupboard door.
 */
using UnityEngine;

namespace Brisatix.Interaction
{
    public interface IInteractable : IFocusable
    {
        void Interact(GameObject interactor);
    }
}
