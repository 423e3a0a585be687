/*
 * Stand-in for the Unity engine, not Unity's code: objects, components and the scene, with the
 * lifecycle messages that Unity sends, called by name through the base classes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        private static bool IsNull(Object o) => o is null || o.destroyed;

        // Copies the object with its children and components; references inside the copied
        // hierarchy point at the copies.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var copies = new Dictionary<object, object>();
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject copy = source.Clone(parent, copies);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in copies)
            {
                foreach (FieldInfo field in EngineHost.SerializedFields(pair.Key.GetType()))
                {
                    object value = field.GetValue(pair.Key);
                    // Non-Object values such as a list end up shared by reference between original
                    // and copy here, whereas Unity's Instantiate gives the copy its own
                    // deserialized copy.
                    field.SetValue(pair.Value, value != null && copies.TryGetValue(value, out object mapped) ? mapped : value);
                }
            }

            copy.Refresh();
            return (T)copies[original];
        }

        public static void Destroy(Object obj) => EngineHost.pendingDestroys.Add(obj);

        /// <summary>
        /// Only a GameObject works here, and a component throws an invalid cast. Unity can destroy
        /// a single component.
        /// </summary>
        public static void DestroyImmediate(Object obj) => ((GameObject)obj).DestroyNow();

        public static T[] FindObjectsByType<T>() where T : Object => GameObject.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

        public static T FindAnyObjectByType<T>() where T : Object => FindObjectsByType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new();
        internal readonly List<Component> components = new();
        internal bool isAsset;

        public int layer;

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = Attach(new Transform());
            scene.Add(this);
        }

        public T AddComponent<T>() where T : Component
        {
            // RequireComponent is ignored here, unlike in Unity, whose AddComponent also adds any
            // required component that is missing.
            T component = Attach(Activator.CreateInstance<T>());
            // Serializable fields such as a UnityEvent are never null on a new component.
            foreach (FieldInfo field in EngineHost.SerializedFields(typeof(T)))
            {
                if (field.GetValue(component) == null && !typeof(Object).IsAssignableFrom(field.FieldType) && field.FieldType.GetConstructor(Type.EmptyTypes) != null)
                {
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
                }
            }

            Send(component, "OnValidate");
            Refresh();
            return component;
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            Refresh();
        }

        public void SendMessage(string methodName)
        {
            // A message that no component handles is silently dropped here, whereas Unity's
            // SendMessage logs an error by default.
            foreach (Component component in components.ToArray())
            {
                Send(component, methodName);
            }
        }

        internal static void Send(object target, string message)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (method != null)
                {
                    method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
            }
        }

        private T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        // Brings every behaviour here and below in line with its active and enabled state:
        // Awake once, then OnEnable or OnDisable on each change.
        internal void Refresh()
        {
            if (isAsset || destroyed)
            {
                return;
            }

            bool active = activeInHierarchy;
            foreach (Behaviour behaviour in components.OfType<Behaviour>().ToArray())
            {
                if (active && !behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Send(behaviour, "Awake");
                }

                bool running = active && behaviour.enabled;
                if (running != behaviour.running)
                {
                    behaviour.running = running;
                    Send(behaviour, running ? "OnEnable" : "OnDisable");
                }

                if (!active)
                {
                    EngineHost.coroutines.RemoveAll(c => c.owner == behaviour);
                }
            }

            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.Refresh();
            }
        }

        internal GameObject Clone(Transform parent, Dictionary<object, object> copies)
        {
            var copy = new GameObject(name) { layer = layer, activeSelf = activeSelf };
            copy.transform.Attach(parent);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copies[this] = copy;
            copies[transform] = copy.transform;
            foreach (Component component in components.Skip(1))
            {
                copies[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType()));
            }

            foreach (Transform child in transform.children)
            {
                child.gameObject.Clone(copy.transform, copies);
            }

            return copy;
        }

        internal void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }

            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.DestroyNow();
            }

            activeSelf = false;
            Refresh();
            foreach (Component component in components)
            {
                if (component is Behaviour behaviour && behaviour.awoken)
                {
                    Send(component, "OnDestroy");
                }

                component.destroyed = true;
            }

            destroyed = true;
            scene.Remove(this);
            transform.Attach(null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>
        /// Inactive children are searched here too, whereas Unity's default overloads return only
        /// components on active GameObjects.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => gameObject.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();

        public T GetComponentInParent<T>()
        {
            T own = GetComponent<T>();
            return own != null || transform.parent == null ? own : transform.parent.GetComponentInParent<T>();
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new();

        internal Transform()
        {
        }

        public Transform parent { get; private set; }

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 up => rotation * Vector3.up;

        // Keeps the world position and rotation, as Unity's SetParent does by default.
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Attach(newParent);
            position = worldPosition;
            rotation = worldRotation;
            gameObject.Refresh();
        }

        internal void Attach(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        internal bool awoken, running, started;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value;
                gameObject.Refresh();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the routine up to its first yield now; the frame loop resumes it.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            // The routine starts even on an inactive GameObject here, whereas Unity refuses and
            // logs an error.
            if (EngineHost.Advance(coroutine))
            {
                EngineHost.coroutines.Add(coroutine);
            }

            return coroutine;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable is sent here, unlike Unity's CreateInstance, which calls both.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal float resumeTime;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
