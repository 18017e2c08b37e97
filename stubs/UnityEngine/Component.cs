// Stand-in for the Unity engine: components, the Transform hierarchy, behaviours with their
// messages and coroutines, and ScriptableObject assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        /// <summary>
        /// Throws once the component is destroyed, as the engine does.
        /// </summary>
        public GameObject gameObject
        {
            get
            {
                // Unity throws MissingReferenceException here. This stub throws
                // InvalidOperationException with the same message, so a catch written for one does
                // not catch the other.
                if (m_IsDestroyed)
                    throw new InvalidOperationException("The object of type " + GetType().Name + " has been destroyed but you are still trying to access it.");
                return m_GameObject;
            }
        }

        public Transform transform => gameObject.transform;

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool IncludeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(IncludeInactive);
        }

        /// <summary>
        /// Destroy(component) removes this one component from its object.
        /// </summary>
        internal override void DestroyNow()
        {
            if (m_IsDestroyed)
                return;
            if (this is MonoBehaviour Behaviour)
                Behaviour.SendDestroyMessage();
            m_GameObject.m_Components.Remove(this);
            MarkDestroyed();
        }

        internal void MarkDestroyed()
        {
            m_IsDestroyed = true;
            if (this is MonoBehaviour Behaviour)
                EngineLoop.s_Behaviours.Remove(Behaviour);
        }
    }

    /// <summary>
    /// Position and rotation relative to the parent; children follow their parent. There is no
    /// scale.
    /// </summary>
    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        private Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;

        internal Transform()
        {
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.position + m_Parent.rotation * m_LocalPosition; }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles => rotation.eulerAngles;

        public Vector3 forward => rotation * new Vector3(0f, 0f, 1f);

        public void SetParent(Transform Parent, bool WorldPositionStays)
        {
            Vector3 Position = position;
            Quaternion Rotation = rotation;
            if (m_Parent != null)
                m_Parent.m_Children.Remove(this);
            else
                EngineLoop.s_Roots.Remove(gameObject);
            m_Parent = Parent;
            if (Parent != null)
                Parent.m_Children.Add(this);
            else
                EngineLoop.s_Roots.Add(gameObject);
            if (WorldPositionStays)
            {
                position = Position;
                rotation = Rotation;
            }
        }

        public void Rotate(Vector3 Axis, float Angle)
        {
            m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(Angle, Axis);
        }

        public Vector3 TransformDirection(float X, float Y, float Z)
        {
            return rotation * new Vector3(X, Y, Z);
        }

        public Vector3 InverseTransformPoint(Vector3 Position)
        {
            return Quaternion.Inverse(rotation) * (Position - position);
        }

        public void LookAt(Transform Target, Vector3 WorldUp)
        {
            rotation = Quaternion.LookRotation(Target.position - position, WorldUp);
        }
    }

    /// <summary>
    /// The engine sends the messages Awake, Start, Update, LateUpdate and OnDestroy by name,
    /// private ones included.
    /// </summary>
    public class MonoBehaviour : Component
    {
        internal bool m_HasWoken;
        internal bool m_HasStarted;

        internal void Wake()
        {
            m_HasWoken = true;
            SendMessage("Awake");
        }

        internal void SendDestroyMessage()
        {
            if (m_HasWoken && !m_IsDestroyed)
                SendMessage("OnDestroy");
        }

        internal bool IsRunning => m_HasWoken && !m_IsDestroyed && m_GameObject.activeInHierarchy;

        internal void SendMessage(string MessageName)
        {
            for (Type Current = GetType(); Current != typeof(MonoBehaviour); Current = Current.BaseType)
            {
                MethodInfo Message = Current.GetMethod(MessageName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (Message != null)
                {
                    EngineLoop.Run(() => Message.Invoke(this, null));
                    return;
                }
            }
        }

        /// <summary>
        /// Runs the routine at once up to its first yield.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator Routine)
        {
            var NewCoroutine = new Coroutine(this, Routine);
            if (NewCoroutine.Step())
                EngineLoop.s_Coroutines.Add(NewCoroutine);
            return NewCoroutine;
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour m_Owner;
        private readonly IEnumerator m_Routine;
        private int m_LastFrame;
        private double m_ResumeTime;

        internal Coroutine(MonoBehaviour Owner, IEnumerator Routine)
        {
            m_Owner = Owner;
            m_Routine = Routine;
        }

        internal bool IsDue => EngineLoop.s_FrameCount > m_LastFrame && EngineLoop.Now + 1e-6 >= m_ResumeTime;

        /// <summary>
        /// Returns false once the routine has ended.
        /// </summary>
        internal bool Step()
        {
            m_LastFrame = EngineLoop.s_FrameCount;
            bool IsRunning = false;
            EngineLoop.Run(() => IsRunning = m_Routine.MoveNext());
            if (IsRunning)
                m_ResumeTime = EngineLoop.Now + (m_Routine.Current is WaitForSeconds Wait ? Wait.m_Seconds : 0d);
            return IsRunning;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float Seconds)
        {
            m_Seconds = Seconds;
        }
    }

    /// <summary>
    /// Assets are plain instances with a name.
    /// </summary>
    public class ScriptableObject : Object
    {
    }
}
