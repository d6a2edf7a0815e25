// Stand-in for UnityEngine's GameObject: components, name, tag, layer, active state, SendMessage and the finds by name and tag.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool scene, keep;
        /// <summary>
        /// Any string is accepted, unlike Unity, which throws when a tag not defined in the tag
        /// manager is set.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool scene)
        {
            this.name = name;
            this.scene = scene;
            activeSelf = true;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            if (scene) Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; internal set; }
        public bool activeInHierarchy => Live;

        // Active in the scene: itself and every parent active, under a root that is in the scene (not a prefab).
        internal bool Live => activeSelf && !destroyed && (transform.parentTransform is null ? scene : transform.parentTransform.gameObject.Live);

        public void SetActive(bool value)
        {
            if (value == activeSelf) return;
            bool was = Live;
            activeSelf = value;
            if (was != Live) Engine.RefreshTree(this);
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            }
            // As in Unity, an object holds one renderer and one mesh filter: a second is refused.
            Type single = typeof(Renderer).IsAssignableFrom(type) ? typeof(Renderer) : type == typeof(MeshFilter) ? type : null;
            if (single != null && GetComponent(single) != null) return null;
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b)
            {
                if (scene) Engine.scripts.Add(b);
                Engine.Refresh(b);
            }
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t) return t;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
            {
                if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (var c in components)
            {
                if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(GetComponents<T>());
            foreach (var child in transform.children)
            {
                child.gameObject.Collect(found, includeInactive);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; !(t is null); t = t.parentTransform)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public void SendMessage(string methodName)
        {
            Engine.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            Engine.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            Engine.Send(this, methodName, null, false, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Engine.Send(this, methodName, value, true, options);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            // The options argument is ignored and DontRequireReceiver is always used, unlike
            // Unity, which honours RequireReceiver and reports an error when nothing in the tree
            // receives the message.
            Engine.Send(this, methodName, null, false, SendMessageOptions.DontRequireReceiver);
            foreach (var child in transform.children.ToArray())
            {
                child.gameObject.BroadcastMessage(methodName, SendMessageOptions.DontRequireReceiver);
            }
        }

        // A name with '/' is a path (from a root object when it starts with '/'); only active objects are found.
        public static GameObject Find(string name)
        {
            var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (var go in Engine.objects)
            {
                if (!go.Live || go.name != parts[0]) continue;
                if (parts.Length == 1) return go;
                if (!name.StartsWith("/") || go.transform.parentTransform is null)
                {
                    var t = go.transform.Find(parts[1]);
                    if (t != null && t.gameObject.Live) return t.gameObject;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            var all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindWithTag(tag);
        }

        /// <summary>
        /// An undefined tag just finds nothing here, unlike Unity, which throws for a tag not
        /// defined in the tag manager.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.FindAll(go => go.Live && go.tag == tag).ToArray();
        }
    }
}
