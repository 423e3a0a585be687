/*
 * Concrete pickup whose take step only fires an inspector-set UnityEvent; everything else comes
 * from TakeableBase.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Brisatix.Interaction
{
    public class TakeableItem : TakeableBase
    {
        public UnityEvent OnTakeEvent;

        protected override void OnTake(GameObject interactor)
        {
            OnTakeEvent.Invoke();
        }
    }
}
