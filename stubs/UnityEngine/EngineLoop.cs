// Stand-in for the Unity engine: the player loop. It is not an engine type; the start program and
// the tests call RunFrame to run one frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Object> s_PendingDestroys = new List<Object>();
        internal static int s_FrameCount;

        internal static double Now => s_FrameCount * (double) Time.deltaTime;

        /// <summary>
        /// Start, Update, coroutines, LateUpdate, pending destroys, then a pending scene load;
        /// Time.time then advances by Time.deltaTime.
        /// </summary>
        public static void RunFrame()
        {
            foreach (MonoBehaviour Behaviour in s_Behaviours.ToArray())
                if (Behaviour.IsRunning && !Behaviour.m_HasStarted)
                {
                    Behaviour.m_HasStarted = true;
                    Behaviour.SendMessage("Start");
                }
            SendToStarted("Update");

            foreach (Coroutine Routine in s_Coroutines.ToArray())
            {
                if (!Routine.m_Owner.IsRunning)
                    s_Coroutines.Remove(Routine);
                else if (Routine.IsDue && !Routine.Step())
                    s_Coroutines.Remove(Routine);
            }

            SendToStarted("LateUpdate");

            while (s_PendingDestroys.Count > 0)
            {
                Object Item = s_PendingDestroys[0];
                s_PendingDestroys.RemoveAt(0);
                Item.DestroyNow();
            }

            SceneManager.LoadPendingScene();

            s_FrameCount++;
            Input.EndFrame();
        }

        private static void SendToStarted(string MessageName)
        {
            foreach (MonoBehaviour Behaviour in s_Behaviours.ToArray())
                if (Behaviour.m_HasStarted && Behaviour.IsRunning)
                    Behaviour.SendMessage(MessageName);
        }

        /// <summary>
        /// As in the engine, an exception in a script is logged and the frame goes on.
        /// </summary>
        internal static void Run(Action Script)
        {
            try
            {
                Script();
            }
            catch (Exception Error)
            {
                Console.Error.WriteLine((Error.InnerException ?? Error).ToString());
            }
        }

        internal static void DestroyScene()
        {
            foreach (GameObject Root in s_Roots.Where(Item => !Item.m_IsKeptOnLoad).ToArray())
                Root.DestroyNow();
        }
    }
}
