// Stand-in for the Unity engine: the UI components that the scripts and the start program use, and
// the events that a Button raises. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 Argument0, T1 Argument1);

    public class UnityEvent
    {
        private readonly List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction Call)
        {
            m_Listeners.Add(Call);
        }

        public void Invoke()
        {
            foreach (UnityAction Call in m_Listeners.ToArray())
                Call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        public Color color = Color.white;
    }

    public class Button : Component
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }
}
