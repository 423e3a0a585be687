/*
 * Stand-in for the Unity engine, not Unity's code: a UI Toolkit element tree built from a UXML
 * layout, click events, and the PanelRenderer component that holds the tree. USS is not applied:
 * a class such as hide is only recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    public delegate void EventCallback<in TEventType>(TEventType evt);

    public abstract class EventBase
    {
    }

    public class ClickEvent : EventBase
    {
    }

    public class VisualElement
    {
        private readonly List<VisualElement> children = new();
        private readonly HashSet<string> classes = new();
        private readonly Dictionary<Type, Delegate> callbacks = new();

        public string name { get; set; }

        public void Add(VisualElement child) => children.Add(child);

        public bool ClassListContains(string className) => classes.Contains(className);

        public void EnableInClassList(string className, bool enable)
        {
            if (enable)
            {
                classes.Add(className);
            }
            else
            {
                classes.Remove(className);
            }
        }

        // The first element of that name and type, this one included, depth first.
        public T Q<T>(string name) where T : VisualElement => this is T self && this.name == name ? self : children.Select(c => c.Q<T>(name)).FirstOrDefault(e => e != null);

        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback) where TEventType : EventBase => callbacks[typeof(TEventType)] = Delegate.Combine(callbacks.GetValueOrDefault(typeof(TEventType)), callback);

        public void UnregisterCallback<TEventType>(EventCallback<TEventType> callback) where TEventType : EventBase => callbacks[typeof(TEventType)] = Delegate.Remove(callbacks.GetValueOrDefault(typeof(TEventType)), callback);

        /// <summary>
        /// Unity queues the event and lets it trickle down and bubble up the tree, but this stub
        /// calls only this element's callbacks for the exact event type, and calls them at once.
        /// </summary>
        public void SendEvent(EventBase e) => callbacks.GetValueOrDefault(e.GetType())?.DynamicInvoke(e);
    }

    public class VisualTreeAsset : Object
    {
        private readonly XElement layout;

        internal VisualTreeAsset(XElement layout)
        {
            this.layout = layout;
        }

        public VisualElement CloneTree() => Build(layout);

        /// <summary>
        /// This stub turns every UXML tag into a plain VisualElement, while Unity builds the named
        /// control type, so Q for a subtype such as Button finds nothing in this tree.
        /// </summary>
        private static VisualElement Build(XElement xml)
        {
            var element = new VisualElement { name = (string)xml.Attribute("name") };
            foreach (string className in ((string)xml.Attribute("class") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                element.EnableInClassList(className, true);
            }

            foreach (XElement child in xml.Elements().Where(e => e.Name.LocalName != "Style"))
            {
                element.Add(Build(child));
            }

            return element;
        }
    }

    public class PanelRenderer : Behaviour
    {
        private VisualTreeAsset treeAsset;
        private VisualElement root;
        private Action<PanelRenderer, VisualElement> reloadCallbacks;

        // Assigning a layout builds its tree anew: a reload for every registered callback.
        public VisualTreeAsset visualTreeAsset
        {
            get => treeAsset;
            set
            {
                treeAsset = value;
                root = value?.CloneTree();
                if (root != null)
                {
                    reloadCallbacks?.Invoke(this, root);
                }
            }
        }

        public void RegisterUIReloadCallback(Action<PanelRenderer, VisualElement> callback)
        {
            reloadCallbacks += callback;
            if (root != null)
            {
                callback(this, root);
            }
        }

        public void UnregisterUIReloadCallback(Action<PanelRenderer, VisualElement> callback) => reloadCallbacks -= callback;
    }
}
