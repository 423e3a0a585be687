/*
 * Stand-in for the Unity engine, not Unity's code: renderers, materials and their property blocks,
 * the Animator's bool parameters, assets, logging, gizmos and the attributes that scripts use.
 * Nothing is drawn: the renderer is not rebuilt.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Unity returns null for a shader name it cannot find, but this stub always returns a new
        /// shader that carries the name.
        /// </summary>
        public static Shader Find(string name) => new() { name = name };

        public static int PropertyToID(string name) => name.GetHashCode();
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            name = shader.name;
        }
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<int, object> values = new();

        public void SetColor(int nameID, Color value) => values[nameID] = value;

        public void SetFloat(int nameID, float value) => values[nameID] = value;

        public Color GetColor(int nameID) => values.TryGetValue(nameID, out object value) ? (Color)value : default;
    }

    public class Renderer : Component
    {
        [SerializeField] private Material[] materials = new Material[0];
        private readonly Dictionary<int, Dictionary<int, object>> blocks = new();

        public Material[] sharedMaterials
        {
            get => (Material[])materials.Clone();
            set => materials = (Material[])value.Clone();
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) => blocks[materialIndex] = new(properties.values);

        public void GetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) => properties.values = new(blocks.GetValueOrDefault(materialIndex, new()));
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, bool> parameters = new();

        public static int StringToHash(string name) => name.GetHashCode();

        /// <summary>
        /// Unity warns and ignores an id that is not a parameter of the controller, but this stub
        /// stores any id, and GetBool gives false for an id never set.
        /// </summary>
        public void SetBool(int id, bool value) => parameters[id] = value;

        public bool GetBool(int id) => parameters.GetValueOrDefault(id);
    }

    public class AudioClip : Object
    {
    }

    public static class Application
    {
        // The stand-in always plays; there is no editor.
        public static bool isPlaying => true;
    }

    public static class Debug
    {
        public static void LogWarning(object message, Object context = null) => Console.WriteLine("Warning: " + message);
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }

    public sealed class SerializeField : Attribute
    {
    }

    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
        }
    }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }

        public string menuName { get; set; }
    }
}
