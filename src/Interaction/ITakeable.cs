/*
 * A focusable item that the take input picks up. ItemId is the same for every copy of one prefab.
 */
using UnityEngine;

namespace Brisatix.Interaction
{
    public interface ITakeable : IFocusable
    {
        string ItemId { get; }

        void Take(GameObject interactor);
    }
}
