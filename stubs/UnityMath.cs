// Stand-in for Unity's math types, not Unity itself: Vector3 and Quaternion hand their maths on to
// System.Numerics; Mathf, Random and Color are plain.
using System;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public float magnitude => ((N.Vector3)this).Length();
        /// <summary>
        /// Only an exact zero length gives zero here; Unity returns zero for any length at or below
        /// 1e-5.
        /// </summary>
        public Vector3 normalized => magnitude > 0f ? N.Vector3.Normalize(this) : zero;
        /// <summary>
        /// Any index other than 0 or 1 gives z here, unlike Unity, which throws for indices outside
        /// 0 to 2.
        /// </summary>
        public float this[int index] => index == 0 ? x : index == 1 ? y : z;

        public static implicit operator N.Vector3(Vector3 v) => new N.Vector3(v.x, v.y, v.z);
        public static implicit operator Vector3(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => (N.Vector3)a + (N.Vector3)b;
        public static Vector3 operator -(Vector3 a, Vector3 b) => (N.Vector3)a - (N.Vector3)b;
        public static Vector3 operator *(Vector3 a, float d) => (N.Vector3)a * d;
        public static Vector3 operator /(Vector3 a, float d) => (N.Vector3)a / d;
        public static float Distance(Vector3 a, Vector3 b) => N.Vector3.Distance(a, b);
        public static Vector3 Scale(Vector3 a, Vector3 b) => (N.Vector3)a * (N.Vector3)b;

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 toTarget = target - current;
            return toTarget.magnitude <= maxDistanceDelta ? target : current + toTarget.normalized * maxDistanceDelta;
        }
    }

    public struct Quaternion
    {
        private N.Quaternion q;

        private Quaternion(N.Quaternion q)
        {
            this.q = q;
        }

        public static Quaternion identity => new Quaternion(N.Quaternion.Identity);
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
        public static Vector3 operator *(Quaternion rotation, Vector3 point) => N.Vector3.Transform(point, rotation.q);
        public static Quaternion Inverse(Quaternion rotation) => new Quaternion(N.Quaternion.Inverse(rotation.q));
        public static Quaternion Euler(float x, float y, float z) => new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));

        // Turns forward (z) to the given direction, keeping up (y) up
        public static Quaternion LookRotation(Vector3 forward)
        {
            if (forward.magnitude == 0f)
            {
                return identity;
            }
            N.Vector3 f = N.Vector3.Normalize(forward);
            N.Vector3 right = N.Vector3.Normalize(N.Vector3.Cross(N.Vector3.UnitY, f));
            N.Vector3 up = N.Vector3.Cross(f, right);
            return new Quaternion(N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(right.X, right.Y, right.Z, 0f, up.X, up.Y, up.Z, 0f, f.X, f.Y, f.Z, 0f, 0f, 0f, 0f, 1f)));
        }
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0f, 1f);
        public static int CeilToInt(float f) => (int)MathF.Ceiling(f);
        public static int FloorToInt(float f) => (int)MathF.Floor(f);
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 point;
                do
                {
                    point = new Vector3(random.NextSingle() * 2f - 1f, random.NextSingle() * 2f - 1f, random.NextSingle() * 2f - 1f);
                }
                while (point.magnitude > 1f);
                return point;
            }
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f);
        public static Color red => new Color(1f, 0f, 0f);
        public static Color green => new Color(0f, 1f, 0f);
        public static Color yellow => new Color(1f, 0.92f, 0.016f);
    }
}
