/*
 * Stand-in for the Unity engine, not Unity's code: UnityEvent with runtime listeners.
 */
namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private UnityAction calls;

        public void AddListener(UnityAction call) => calls += call;

        public void Invoke() => calls?.Invoke();
    }
}
