// Stand-in for UnityEngine's value types and math (Vector2/3, Quaternion, Mathf, Color, Random, Rect,
// Gradient): only the members the game calls, computed as Unity computes them (left-handed, degrees,
// Euler angles applied Z, X, then Y).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 right => new Vector3(1, 0, 0);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp(t, 0f, 1f); return a + (b - a) * t; }
        public static Vector3 MoveTowards(Vector3 actual, Vector3 meta, float maxDelta)
        {
            Vector3 d = meta - actual;
            float m = d.magnitude;
            if (m <= maxDelta || m == 0f) return meta;
            return actual + d / m * maxDelta;
        }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && v.x == x && v.y == y && v.z == z;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    [Serializable]
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    [Serializable]
    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        static Quaternion Eje(Vector3 eje, float grados)
        {
            float r = grados * Mathf.Deg2Rad / 2f, s = (float)Math.Sin(r);
            return new Quaternion(eje.x * s, eje.y * s, eje.z * s, (float)Math.Cos(r));
        }
        public static Quaternion AngleAxis(float grados, Vector3 eje) => Eje(eje.normalized, grados);
        public static Quaternion Euler(float x, float y, float z) => Eje(Vector3.up, y) * Eje(Vector3.right, x) * Eje(Vector3.forward, z);
        public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

        public Vector3 eulerAngles
        {
            get
            {
                Vector3 f = this * Vector3.forward, u = this * Vector3.up, r = this * Vector3.right;
                float sx = Mathf.Clamp(-f.y, -1f, 1f);
                float ax = (float)Math.Asin(sx), ay, az;
                if (Math.Abs(sx) < 0.9999f)
                {
                    ay = (float)Math.Atan2(f.x, f.z);
                    az = (float)Math.Atan2(r.y, u.y);
                }
                else
                {
                    ay = (float)Math.Atan2(-r.z, r.x);
                    az = 0f;
                }
                return new Vector3(Repite(ax * Mathf.Rad2Deg), Repite(ay * Mathf.Rad2Deg), Repite(az * Mathf.Rad2Deg));
            }
            set { this = Euler(value.x, value.y, value.z); }
        }
        static float Repite(float g) { g %= 360f; if (g < 0) g += 360f; return g; }

        public static Quaternion LookRotation(Vector3 adelante) => LookRotation(adelante, Vector3.up);
        /// <summary>
        /// The up vector is ignored in this stub, so the result never rolls about the forward axis.
        /// Unity turns the rotation so that its up side leans toward the given up vector.
        /// </summary>
        public static Quaternion LookRotation(Vector3 adelante, Vector3 arriba)
        {
            Vector3 f = adelante.normalized;
            if (f.magnitude < 1e-5f) return identity;
            float yaw = (float)Math.Atan2(f.x, f.z) * Mathf.Rad2Deg;
            float pitch = -(float)Math.Asin(Mathf.Clamp(f.y, -1f, 1f)) * Mathf.Rad2Deg;
            return Euler(pitch, yaw, 0f);
        }
        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(r.x, r.y, r.z);
        }
        /// <summary>
        /// This prints the Euler angles in degrees. Unity's Quaternion.ToString prints the four x,
        /// y, z, w components instead.
        /// </summary>
        public override string ToString() => eulerAngles.ToString();
    }

    public struct Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
        public static float Ceil(float f) => (float)Math.Ceiling(f);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static float Round(float f) => (float)Math.Round(f, MidpointRounding.ToEven);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Exp(float f) => (float)Math.Exp(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static int Max(params int[] v) { int m = v.Length > 0 ? v[0] : 0; foreach (int i in v) if (i > m) m = i; return m; }
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static float DeltaAngle(float actual, float meta)
        {
            float d = (meta - actual) % 360f;
            if (d < 0) d += 360f;
            return d > 180f ? d - 360f : d;
        }

        // Perlin's improved gradient noise over the plane, scaled to 0..1 as Unity's is.
        static readonly int[] perm = ArmaPermutacion();
        static int[] ArmaPermutacion()
        {
            var r = new System.Random(1);
            int[] p = new int[256];
            for (int i = 0; i < 256; i++) p[i] = i;
            for (int i = 255; i > 0; i--) { int k = r.Next(i + 1); (p[i], p[k]) = (p[k], p[i]); }
            int[] q = new int[512];
            for (int i = 0; i < 512; i++) q[i] = p[i & 255];
            return q;
        }
        static double Suave(double t) => t * t * t * (t * (t * 6 - 15) + 10);
        static double Grad(int h, double x, double y)
        {
            switch (h & 3) { case 0: return x + y; case 1: return -x + y; case 2: return x - y; default: return -x - y; }
        }
        /// <summary>
        /// Values come from the table shuffled above, so at a given point they need not equal
        /// Unity's. The result is also clamped to 0..1, while Unity's may fall slightly outside
        /// that range.
        /// </summary>
        public static float PerlinNoise(float x, float y)
        {
            int xi = (int)Math.Floor(x) & 255, yi = (int)Math.Floor(y) & 255;
            double xf = x - Math.Floor(x), yf = y - Math.Floor(y);
            double u = Suave(xf), v = Suave(yf);
            int aa = perm[perm[xi] + yi], ab = perm[perm[xi] + yi + 1], ba = perm[perm[xi + 1] + yi], bb = perm[perm[xi + 1] + yi + 1];
            double x1 = Lerp(Grad(aa, xf, yf), Grad(ba, xf - 1, yf), u);
            double x2 = Lerp(Grad(ab, xf, yf - 1), Grad(bb, xf - 1, yf - 1), u);
            return Clamp((float)((Lerp(x1, x2, v) + 1) / 2), 0f, 1f);
        }
        static double Lerp(double a, double b, double t) => a + (b - a) * t;
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public static Color Lerp(Color x, Color y, float t)
        {
            t = Mathf.Clamp(t, 0f, 1f);
            return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public class ColorUtility
    {
        // "#RRGGBB", "#RRGGBBAA", "#RGB" or "#RGBA", as Unity reads them.
        public static bool TryParseHtmlString(string s, out Color color)
        {
            color = new Color(0, 0, 0, 0);
            // A color name such as "red" gives false here. Unity also accepts a set of named
            // colors.
            if (string.IsNullOrEmpty(s) || s[0] != '#') return false;
            string h = s.Substring(1);
            if (h.Length == 3 || h.Length == 4) h = string.Concat(System.Linq.Enumerable.Select(h, c => new string(c, 2)));
            if ((h.Length != 6 && h.Length != 8) || !uint.TryParse(h, System.Globalization.NumberStyles.HexNumber, null, out uint v)) return false;
            if (h.Length == 6) v = (v << 8) | 0xFF;
            color = new Color((v >> 24 & 255) / 255f, (v >> 16 & 255) / 255f, (v >> 8 & 255) / 255f, (v & 255) / 255f);
            return true;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color color, float time) { this.color = color; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        /// <summary>
        /// Alpha is blended from the color keys here. Unity's Gradient takes alpha from separate
        /// alpha keys, which this stub does not have.
        /// </summary>
        public Color Evaluate(float t)
        {
            var k = colorKeys;
            if (t <= k[0].time) return k[0].color;
            for (int i = 1; i < k.Length; i++)
                if (t <= k[i].time) return Color.Lerp(k[i - 1].color, k[i].color, (t - k[i - 1].time) / Math.Max(1e-5f, k[i].time - k[i - 1].time));
            return k[k.Length - 1].color;
        }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct LayerMask { public int value; }

    public class Random
    {
        static System.Random r = new System.Random();
        public static void InitState(int semilla) => r = new System.Random(semilla);
        // the state holds the generator itself: InitState replaces it, so a state taken before InitState comes back whole
        public struct State { internal System.Random r; }
        /// <summary>
        /// The state shares the live generator. So restoring a state does not replay the numbers
        /// drawn since it was taken, as restoring Unity's snapshot State does.
        /// </summary>
        public static State state { get => new State { r = r }; set => r = value.r; }
        /// <summary>
        /// NextDouble stays below 1, so value never returns 1 and Range(float) never returns max.
        /// In Unity both ends are inclusive.
        /// </summary>
        public static float value => (float)r.NextDouble();
        public static float Range(float min, float max) => min + (float)r.NextDouble() * (max - min);
        public static int Range(int min, int max) => max <= min ? min : r.Next(min, max);
    }
}
