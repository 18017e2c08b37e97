// Stand-in for the Unity engine: a GameObject holds a Transform and its components, can be
// deactivated with its children, and wakes its behaviours once it is active in the hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_IsKeptOnLoad;
        private bool m_ActiveSelf = true;

        /// <summary>
        /// A new object is an active root of the current scene.
        /// </summary>
        public GameObject(string Name)
        {
            name = Name;
            transform = new Transform();
            Attach(transform);
            EngineLoop.s_Roots.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy => m_ActiveSelf && (transform.m_Parent == null || transform.m_Parent.gameObject.activeInHierarchy);

        public void SetActive(bool Value)
        {
            // This stub only wakes behaviours that have never woken. It sends no OnEnable or
            // OnDisable, which Unity sends to enabled behaviours whenever activation changes.
            m_ActiveSelf = Value;
            if (activeInHierarchy)
                WakeHierarchy();
        }

        /// <summary>
        /// Adds first the components that RequireComponent names on T or its bases and that the
        /// object still lacks.
        /// </summary>
        public T AddComponent<T>() where T : Component
        {
            return (T) AddComponent(typeof(T));
        }

        private Component AddComponent(Type ComponentType)
        {
            for (Type Current = ComponentType; Current != null; Current = Current.BaseType)
                foreach (RequireComponent Requirement in Current.GetCustomAttributes(typeof(RequireComponent), false))
                    if (!m_Components.Any(Item => Requirement.m_Type.IsInstanceOfType(Item)))
                        AddComponent(Requirement.m_Type);

            var NewComponent = (Component) Activator.CreateInstance(ComponentType, true);
            Attach(NewComponent);
            if (activeInHierarchy && NewComponent is MonoBehaviour Behaviour)
                Behaviour.Wake();
            return NewComponent;
        }

        private void Attach(Component Item)
        {
            Item.m_GameObject = this;
            m_Components.Add(Item);
            if (Item is MonoBehaviour Behaviour)
                EngineLoop.s_Behaviours.Add(Behaviour);
        }

        public T GetComponent<T>()
        {
            return m_Components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool IncludeInactive = false)
        {
            var Found = new List<T>();
            CollectComponents(Found, IncludeInactive);
            return Found.ToArray();
        }

        private void CollectComponents<T>(List<T> Found, bool IncludeInactive)
        {
            if (!IncludeInactive && !activeInHierarchy)
                return;
            Found.AddRange(m_Components.OfType<T>());
            foreach (Transform Child in transform.m_Children)
                Child.gameObject.CollectComponents(Found, IncludeInactive);
        }

        internal void WakeHierarchy()
        {
            foreach (MonoBehaviour Behaviour in m_Components.OfType<MonoBehaviour>().ToArray())
                if (!Behaviour.m_HasWoken && !Behaviour.m_IsDestroyed)
                    Behaviour.Wake();
            foreach (Transform Child in transform.m_Children.ToArray())
                if (Child.gameObject.activeInHierarchy)
                    Child.gameObject.WakeHierarchy();
        }

        internal GameObject CloneHierarchy(Dictionary<Object, Object> Counterparts)
        {
            var Clone = new GameObject(name) { m_ActiveSelf = m_ActiveSelf };
            Counterparts[this] = Clone;
            Counterparts[transform] = Clone.transform;
            Clone.transform.localPosition = transform.localPosition;
            Clone.transform.m_LocalRotation = transform.m_LocalRotation;
            foreach (Component Item in m_Components)
                if (!(Item is Transform))
                {
                    var Copy = (Component) Activator.CreateInstance(Item.GetType(), true);
                    Clone.Attach(Copy);
                    Counterparts[Item] = Copy;
                }
            foreach (Transform Child in transform.m_Children)
                Child.gameObject.CloneHierarchy(Counterparts).transform.SetParent(Clone.transform, false);
            return Clone;
        }

        /// <summary>
        /// OnDestroy runs for every woken behaviour of the hierarchy while it is still alive; then
        /// the objects and their components count as destroyed.
        /// </summary>
        internal override void DestroyNow()
        {
            if (m_IsDestroyed)
                return;
            transform.SetParent(null, false);
            EngineLoop.s_Roots.Remove(this);
            Transform[] Hierarchy = GetComponentsInChildren<Transform>(true);
            foreach (Transform Item in Hierarchy)
                foreach (MonoBehaviour Behaviour in Item.gameObject.m_Components.OfType<MonoBehaviour>())
                    Behaviour.SendDestroyMessage();
            foreach (GameObject Item in Hierarchy.Select(Part => Part.gameObject).ToArray())
            {
                foreach (Component Part in Item.m_Components)
                    Part.MarkDestroyed();
                Item.m_IsDestroyed = true;
            }
        }
    }
}
