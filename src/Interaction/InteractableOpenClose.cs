/*
 * Switches a door between open and closed on each interaction by setting a bool on an Animator.
 * After every switch it raises the static OnInteracted event. ResetState closes the door only if
 * it is open.
 */
using System;
using UnityEngine;

namespace Brisatix.Interaction
{
    public class InteractableOpenClose : InteractableBase
    {
        [Header("Cupboard")]
        [SerializeField] private  Animator doorAnimator;
        [SerializeField] private string isOpenParameter = "IsOpen";

        private static readonly int IsOpenHashDefault = Animator.StringToHash("IsOpen");
        private int isOpenHash;
        private bool isOpen;

        public static event Action OnInteracted;

        protected override void Awake()
        {
            base.Awake();

            // The cached default hash is reused unless a custom parameter name is set.
            isOpenHash = isOpenParameter == "IsOpen" ? IsOpenHashDefault : Animator.StringToHash(isOpenParameter);

            if (doorAnimator == null)
            {
                // Without any Animator, the open state is still tracked but nothing animates.
                doorAnimator = GetComponentInChildren<Animator>();
            }
        }

        protected override void OnInteract(GameObject interactor)
        {
            SetOpenState(!isOpen);
            // The event is static, so one subscription hears every cupboard, and no sender is
            // passed.
            OnInteracted?.Invoke();
        }

        public override void ResetState()
        {
            if (!isOpen)
            {
                return;
            }

            SetOpenState(false);
        }

        private void SetOpenState(bool open)
        {
            isOpen = open;

            if (doorAnimator != null)
            {
                doorAnimator.SetBool(isOpenHash, isOpen);
            }
        }
    }
}
