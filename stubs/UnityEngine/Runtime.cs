// Stand-in for the Unity engine: time, input, physics, logging, resources, the application, the
// components the scripts use and the attributes they carry. The world holds no colliders and its
// floor is flat at y = 0; nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => .02f;
        public static float time => (float) EngineLoop.Now;
    }

    /// <summary>
    /// A keyboard stand-in: the start program holds and releases buttons and sets axis values; a
    /// release makes GetButtonUp true for the next frame only.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<string> s_HeldButtons = new HashSet<string>();
        private static readonly HashSet<string> s_ReleasedButtons = new HashSet<string>();
        private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static float GetAxis(string AxisName) => s_Axes.TryGetValue(AxisName, out float Value) ? Value : 0f;
        public static bool GetButton(string ButtonName) => s_HeldButtons.Contains(ButtonName);
        public static bool GetButtonUp(string ButtonName) => s_ReleasedButtons.Contains(ButtonName);

        public static void SetButton(string ButtonName, bool IsHeld)
        {
            if (IsHeld)
                s_HeldButtons.Add(ButtonName);
            else if (s_HeldButtons.Remove(ButtonName))
                s_ReleasedButtons.Add(ButtonName);
        }

        public static void SetAxis(string AxisName, float Value)
        {
            s_Axes[AxisName] = Value;
        }

        internal static void EndFrame()
        {
            s_ReleasedButtons.Clear();
        }
    }

    public static class Physics
    {
        public static Vector3 gravity => new Vector3(0f, -9.81f, 0f);

        /// <summary>
        /// The stand-in world holds no colliders, so no ray hits anything.
        /// </summary>
        public static bool Raycast(Vector3 Origin, Vector3 Direction, out RaycastHit HitInfo, float MaxDistance)
        {
            HitInfo = default(RaycastHit);
            return false;
        }
    }

    public struct RaycastHit
    {
        public Transform transform => null;
    }

    public static class Debug
    {
        public static void LogErrorFormat(string Format, params object[] Arguments)
        {
            Console.Error.WriteLine(Format, Arguments);
        }

        /// <summary>
        /// Draws nothing: there is no renderer.
        /// </summary>
        public static void DrawRay(Vector3 Start, Vector3 Direction)
        {
        }
    }

    /// <summary>
    /// Holds the assets that the start program registers under their paths.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        public static T Load<T>(string Path) where T : Object => s_Assets.TryGetValue(Path, out Object Asset) ? Asset as T : null;

        public static void Register(string Path, Object Asset)
        {
            if (Asset == null)
                s_Assets.Remove(Path);
            else
                s_Assets[Path] = Asset;
        }
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit()
        {
            if (quitting != null)
                quitting();
        }
    }

    /// <summary>
    /// Moves its transform over the flat floor at y = 0, which it does not sink through.
    /// </summary>
    public class CharacterController : Component
    {
        public float height = 2f;
        public float radius = .5f;

        public void Move(Vector3 Motion)
        {
            Vector3 Position = transform.position + Motion;
            if (Position.y < 0f)
                Position.y = 0f;
            transform.position = Position;
        }
    }

    public class Light : Component
    {
        public Color color = Color.white;
        public float range = 10f;
        public float spotAngle = 30f;
    }

    public class LineRenderer : Component
    {
        public bool enabled = true;
        public int positionCount = 2;
        private Vector3[] m_Positions = new Vector3[0];

        public void SetPosition(int Index, Vector3 Position)
        {
            if (m_Positions.Length != positionCount)
                Array.Resize(ref m_Positions, positionCount);
            m_Positions[Index] = Position;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type;

        public RequireComponent(Type RequiredComponent)
        {
            m_Type = RequiredComponent;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float Minimum, float Maximum)
        {
        }
    }
}
