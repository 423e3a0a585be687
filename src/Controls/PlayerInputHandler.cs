/*
 * Receives the Interact and Take actions from the Input System's PlayerInput component in its
 * "Send Messages" mode (the messages OnInteract and OnTake) and raises them as plain events.
 */
using System;
using UnityEngine;

namespace Brisatix.Controls
{
    public class PlayerInputHandler : MonoBehaviour
    {
        public event Action InteractPerformed;
        public event Action TakePerformed;

        private void OnInteract()
        {
            InteractPerformed?.Invoke();
        }

        private void OnTake()
        {
            TakePerformed?.Invoke();
        }
    }
}
