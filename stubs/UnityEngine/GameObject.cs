// Stand-in for Unity's GameObject: components, tags, layers, active state and the scene's object list.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] bool m_ActiveSelf = true;
        [NonSerialized] string m_Tag = "Untagged";

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var t = new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            Host.Register(this);
            foreach (var c in components) AddComponent(c);
        }

        public Transform transform => (Transform)m_Components[0];
        /// <summary>
        /// Any int is stored here; Unity accepts only layers 0 to 31 and logs an error for other
        /// values.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && !m_Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public string tag
        {
            get => m_Tag;
            set { if (!Host.tags.Contains(value)) throw new UnityException($"Tag: {value} is not defined."); m_Tag = value; }
        }
        public bool CompareTag(string tag)
        {
            if (!Host.tags.Contains(tag)) { Debug.LogError($"Tag: {tag} is not defined."); return false; }
            return m_Tag == tag;
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Host.RefreshTree(this);
        }

        public Component AddComponent(Type componentType) => Host.AddComponent(this, componentType);
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type) => m_Components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => (T)(object)m_Components.FirstOrDefault(c => c is T);
        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.m_Components.OfType<T>());
            foreach (var child in go.transform.m_Children) Collect(child.gameObject, list, includeInactive);
        }
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    var c = t.gameObject.GetComponent<T>();
                    if (c != null) return c;
                }
            return default;
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            if (!Host.tags.Contains(tag)) throw new UnityException($"Tag: {tag} is not defined.");
            return Host.AllGameObjects().Where(g => g.activeInHierarchy && g.m_Tag == tag).ToArray();
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            Host.TearDownTree(this);
            transform.SetParentInternal(null, true);
            MarkDestroyed(this);
        }
        static void MarkDestroyed(GameObject go)
        {
            foreach (var child in go.transform.m_Children.ToArray()) MarkDestroyed(child.gameObject);
            foreach (var c in go.m_Components) c.m_Destroyed = true;
            go.m_Destroyed = true;
            Host.Unregister(go);
        }
    }
}
