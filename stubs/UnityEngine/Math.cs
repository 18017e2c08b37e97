// Stand-in for the Unity engine: vectors, rotations, colours, Mathf and Random, with the members
// that the scripts and the start program call. Rotations follow the engine's conventions: y is
// up, z is forward and a positive angle about y turns clockwise seen from above.
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float X, float Y, float Z)
        {
            x = X;
            y = Y;
            z = Z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => (float) Math.Sqrt(sqrMagnitude);
        public Vector3 normalized { get { float Length = magnitude; return Length > 1e-5f ? this / Length : zero; } }

        public static Vector3 operator +(Vector3 A, Vector3 B) => new Vector3(A.x + B.x, A.y + B.y, A.z + B.z);
        public static Vector3 operator -(Vector3 A, Vector3 B) => new Vector3(A.x - B.x, A.y - B.y, A.z - B.z);
        public static Vector3 operator -(Vector3 A) => new Vector3(-A.x, -A.y, -A.z);
        public static Vector3 operator *(Vector3 A, float D) => new Vector3(A.x * D, A.y * D, A.z * D);
        public static Vector3 operator *(float D, Vector3 A) => A * D;
        public static Vector3 operator /(Vector3 A, float D) => new Vector3(A.x / D, A.y / D, A.z / D);

        public static float Dot(Vector3 A, Vector3 B) => A.x * B.x + A.y * B.y + A.z * B.z;

        public static Vector3 Cross(Vector3 A, Vector3 B) => new Vector3(A.y * B.z - A.z * B.y, A.z * B.x - A.x * B.z, A.x * B.y - A.y * B.x);

        /// <summary>
        /// The unsigned angle in degrees, 0 when either vector is too short to have a direction.
        /// </summary>
        public static float Angle(Vector3 From, Vector3 To)
        {
            double Lengths = Math.Sqrt((double) From.sqrMagnitude * To.sqrMagnitude);
            if (Lengths < 1e-15)
                return 0f;
            double Cosine = ((double) From.x * To.x + (double) From.y * To.y + (double) From.z * To.z) / Lengths;
            return (float) (Math.Acos(Math.Max(-1.0, Math.Min(1.0, Cosine))) * 180.0 / Math.PI);
        }

        public override string ToString() => string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float X, float Y, float Z, float W)
        {
            x = X;
            y = Y;
            z = Z;
            w = W;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion AngleAxis(float Angle, Vector3 Axis)
        {
            Vector3 Unit = Axis.normalized;
            double Half = Angle * Mathf.Deg2Rad * .5;
            float Sin = (float) Math.Sin(Half);
            return new Quaternion(Unit.x * Sin, Unit.y * Sin, Unit.z * Sin, (float) Math.Cos(Half));
        }

        /// <summary>
        /// Rotates about z, then x, then y, as the engine does.
        /// </summary>
        public static Quaternion Euler(float X, float Y, float Z)
        {
            return AngleAxis(Y, Vector3.up) * AngleAxis(X, new Vector3(1f, 0f, 0f)) * AngleAxis(Z, new Vector3(0f, 0f, 1f));
        }

        public Vector3 eulerAngles
        {
            get
            {
                float SinX = Mathf.Clamp(2f * (w * x - y * z), -1f, 1f);
                return new Vector3(
                    Normalize((float) Math.Asin(SinX) * Mathf.Rad2Deg),
                    Normalize(Mathf.Atan2(2f * (w * y + x * z), 1f - 2f * (x * x + y * y)) * Mathf.Rad2Deg),
                    Normalize(Mathf.Atan2(2f * (w * z + x * y), 1f - 2f * (x * x + z * z)) * Mathf.Rad2Deg));
            }
        }

        private static float Normalize(float Degrees) => Degrees < 0f ? Degrees + 360f : Degrees;

        private static float Root(float Value) => (float) Math.Sqrt(Value);

        public static Quaternion Inverse(Quaternion Rotation) => new Quaternion(-Rotation.x, -Rotation.y, -Rotation.z, Rotation.w);

        public static Quaternion LookRotation(Vector3 Forward, Vector3 Upwards)
        {
            Vector3 Z = Forward.normalized;
            Vector3 X = Vector3.Cross(Upwards, Z).normalized;
            if (Z.sqrMagnitude == 0f || X.sqrMagnitude == 0f)
                return identity;
            Vector3 Y = Vector3.Cross(Z, X);
            float Trace = X.x + Y.y + Z.z;
            if (Trace > 0f)
            {
                float S = Root(Trace + 1f) * 2f;
                return new Quaternion((Y.z - Z.y) / S, (Z.x - X.z) / S, (X.y - Y.x) / S, S / 4f);
            }
            if (X.x > Y.y && X.x > Z.z)
            {
                float S = Root(1f + X.x - Y.y - Z.z) * 2f;
                return new Quaternion(S / 4f, (Y.x + X.y) / S, (Z.x + X.z) / S, (Y.z - Z.y) / S);
            }
            if (Y.y > Z.z)
            {
                float S = Root(1f + Y.y - X.x - Z.z) * 2f;
                return new Quaternion((Y.x + X.y) / S, S / 4f, (Z.y + Y.z) / S, (Z.x - X.z) / S);
            }
            float T = Root(1f + Z.z - X.x - Y.y) * 2f;
            return new Quaternion((Z.x + X.z) / T, (Z.y + Y.z) / T, T / 4f, (X.y - Y.x) / T);
        }

        public static Quaternion operator *(Quaternion A, Quaternion B)
        {
            return new Quaternion(
                A.w * B.x + A.x * B.w + A.y * B.z - A.z * B.y,
                A.w * B.y - A.x * B.z + A.y * B.w + A.z * B.x,
                A.w * B.z + A.x * B.y - A.y * B.x + A.z * B.w,
                A.w * B.w - A.x * B.x - A.y * B.y - A.z * B.z);
        }

        public static Vector3 operator *(Quaternion Rotation, Vector3 Point)
        {
            var Axis = new Vector3(Rotation.x, Rotation.y, Rotation.z);
            Vector3 T = 2f * Vector3.Cross(Axis, Point);
            return Point + Rotation.w * T + Vector3.Cross(Axis, T);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float R, float G, float B, float A = 1f)
        {
            r = R;
            g = G;
            b = B;
            a = A;
        }

        public static Color green => new Color(0f, 1f, 0f);
        public static Color yellow => new Color(1f, .92f, .016f);
        public static Color red => new Color(1f, 0f, 0f);
        public static Color white => new Color(1f, 1f, 1f);

        public override string ToString() => string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float) (Math.PI / 180.0);
        public const float Rad2Deg = (float) (180.0 / Math.PI);

        public static float Abs(float Value) => Math.Abs(Value);
        public static float Sign(float Value) => Value >= 0f ? 1f : -1f;
        public static float Sin(float Radians) => (float) Math.Sin(Radians);
        public static float Cos(float Radians) => (float) Math.Cos(Radians);
        public static float Acos(float Value) => (float) Math.Acos(Value);
        public static float Atan2(float Y, float X) => (float) Math.Atan2(Y, X);
        public static int Max(int A, int B) => Math.Max(A, B);
        public static float Max(float A, float B) => Math.Max(A, B);
        public static float Min(float A, float B) => Math.Min(A, B);
        public static float Clamp(float Value, float Minimum, float Maximum) => Value < Minimum ? Minimum : (Value > Maximum ? Maximum : Value);
        public static float Clamp01(float Value) => Clamp(Value, 0f, 1f);

        /// <summary>
        /// T is clamped to [0, 1].
        /// </summary>
        public static float Lerp(float A, float B, float T) => A + (B - A) * Clamp01(T);
    }

    public static class Random
    {
        private static System.Random s_Generator = new System.Random();

        /// <summary>
        /// The same seed gives System.Random's sequence, not the one Unity gives for that seed.
        /// </summary>
        public static void InitState(int Seed)
        {
            s_Generator = new System.Random(Seed);
        }

        /// <summary>
        /// NextDouble never returns 1, so this value and the float Range never reach their upper
        /// bound, unlike Unity, where both bounds are inclusive.
        /// </summary>
        public static float value => (float) s_Generator.NextDouble();

        /// <summary>
        /// Both bounds may be drawn.
        /// </summary>
        public static float Range(float Minimum, float Maximum) => Minimum + (Maximum - Minimum) * value;

        /// <summary>
        /// The maximum is exclusive; equal bounds give the minimum.
        /// </summary>
        public static int Range(int Minimum, int Maximum) => Maximum <= Minimum ? Minimum : s_Generator.Next(Minimum, Maximum);
    }
}
