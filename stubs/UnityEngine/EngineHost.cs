/*
 * Stand-in for the Unity engine, not Unity's code. Host-only entry points that Unity has no public
 * API for: the frame loop, setting serialized fields as a scene or prefab file does, making a
 * prefab asset and loading a UXML layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine.UIElements;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<Coroutine> coroutines = new();
        internal static readonly List<Object> pendingDestroys = new();
        private static int frame;
        private static float time;

        // Host-only: one frame of Unity's loop; Start, Update, coroutines, then the frame's destroys.
        public static void Step(float deltaTime)
        {
            frame++;
            time += deltaTime;
            List<Behaviour> live = GameObject.scene.SelectMany(g => g.components).OfType<Behaviour>().ToList();
            foreach (Behaviour behaviour in live.Where(b => b.running && !b.started))
            {
                behaviour.started = true;
                GameObject.Send(behaviour, "Start");
            }

            foreach (Behaviour behaviour in live.Where(b => b.running))
            {
                GameObject.Send(behaviour, "Update");
            }

            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutines.Contains(coroutine) && frame > coroutine.frame && time >= coroutine.resumeTime && !Advance(coroutine))
                {
                    coroutines.Remove(coroutine);
                }
            }

            Object[] doomed = pendingDestroys.ToArray();
            pendingDestroys.Clear();
            foreach (Object obj in doomed)
            {
                Object.DestroyImmediate(obj);
            }
        }

        // Host-only: sets a private [SerializeField] field, as loading a scene or prefab does.
        public static void SetField(object target, string fieldName, object value)
        {
            SerializedFields(target.GetType()).First(f => f.Name == fieldName).SetValue(target, value);
        }

        // Host-only: an object that, like a prefab asset, is not in the scene; Instantiate puts
        // copies there.
        public static GameObject CreatePrefab(string name)
        {
            var prefab = new GameObject(name) { isAsset = true };
            GameObject.scene.Remove(prefab);
            return prefab;
        }

        // Host-only: reads a UXML file as the editor imports it.
        public static VisualTreeAsset LoadUxml(string path) => new VisualTreeAsset(XDocument.Load(path).Root);

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsInitOnly && (field.IsPublic || field.IsDefined(typeof(SerializeField))))
                    {
                        yield return field;
                    }
                }
            }
        }

        internal static bool Advance(Coroutine coroutine)
        {
            if (!coroutine.routine.MoveNext())
            {
                return false;
            }

            // null waits for the next frame, WaitForSeconds for game time.
            coroutine.frame = frame;
            coroutine.resumeTime = coroutine.routine.Current is WaitForSeconds wait ? time + wait.seconds : 0f;
            return true;
        }
    }
}
