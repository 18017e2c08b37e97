// Stand-in for the Unity engine: time, input, physics, logging, resources, the application, the
// components the scripts use and the attributes they carry. The only colliders are the upright
// capsules of the CharacterControllers, the floor is flat at y = 0, and nothing is rendered.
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
        /// Rays hit the CharacterControllers' capsules, the nearest first; as in the engine, a
        /// capsule around the origin is not hit. The gap to a capsule falls, then rises along the
        /// ray, so the nearest point is searched first and the entry before it after.
        /// </summary>
        public static bool Raycast(Vector3 Origin, Vector3 Direction, out RaycastHit HitInfo, float MaxDistance)
        {
            HitInfo = default(RaycastHit);
            float Nearest = float.PositiveInfinity;
            foreach (GameObject Root in EngineLoop.s_Roots.ToArray())
                foreach (CharacterController Capsule in Root.GetComponentsInChildren<CharacterController>())
                {
                    if (Capsule.Gap(Origin) <= 0f)
                        continue;

                    float Near = 0f, Far = MaxDistance;
                    for (int Step = 0; Step < 60; Step++)
                    {
                        float A = Near + (Far - Near) / 3f, B = Far - (Far - Near) / 3f;
                        if (Capsule.Gap(Origin + Direction * A) < Capsule.Gap(Origin + Direction * B))
                            Far = B;
                        else
                            Near = A;
                    }
                    if (Capsule.Gap(Origin + Direction * Near) > 0f)
                        continue;

                    float Outside = 0f, Inside = Near;
                    for (int Step = 0; Step < 60; Step++)
                    {
                        float Middle = (Outside + Inside) * .5f;
                        if (Capsule.Gap(Origin + Direction * Middle) > 0f)
                            Outside = Middle;
                        else
                            Inside = Middle;
                    }
                    if (Inside < Nearest)
                    {
                        Nearest = Inside;
                        HitInfo.transform = Capsule.transform;
                    }
                }
            return HitInfo.transform != null;
        }
    }

    public struct RaycastHit
    {
        public Transform transform { get; internal set; }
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

        /// <summary>
        /// How far a point lies outside the upright capsule, which stands on the transform's
        /// position.
        /// </summary>
        internal float Gap(Vector3 Point)
        {
            Vector3 Base = transform.position;
            Vector3 Axis = new Vector3(Base.x, Mathf.Clamp(Point.y, Base.y + radius, Base.y + Mathf.Max(radius, height - radius)), Base.z);
            return (Point - Axis).magnitude - radius;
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
