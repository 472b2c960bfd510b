// Stand-in for the Unity engine: Vector2, Vector3, Color, Color32, Mathf and Random.
using System;

namespace UnityEngine {
	public struct Vector2 : IEquatable<Vector2> {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2 (0, 0);
		public static Vector2 up => new Vector2 (0, 1);
		public static Vector2 down => new Vector2 (0, -1);
		public static Vector2 left => new Vector2 (-1, 0);
		public static Vector2 right => new Vector2 (1, 0);
		public float magnitude => (float)Math.Sqrt (x * x + y * y);
		public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : zero;
		public static Vector2 operator + (Vector2 a, Vector2 b) { return new Vector2 (a.x + b.x, a.y + b.y); }
		public static Vector2 operator - (Vector2 a, Vector2 b) { return new Vector2 (a.x - b.x, a.y - b.y); }
		public static Vector2 operator - (Vector2 a) { return new Vector2 (-a.x, -a.y); }
		public static Vector2 operator * (Vector2 a, float d) { return new Vector2 (a.x * d, a.y * d); }
		public static Vector2 operator * (float d, Vector2 a) { return a * d; }
		public static Vector2 operator / (Vector2 a, float d) { return new Vector2 (a.x / d, a.y / d); }
		public static bool operator == (Vector2 a, Vector2 b) { return (a - b).magnitude < 1e-5f; }
		public static bool operator != (Vector2 a, Vector2 b) { return !(a == b); }
		public static implicit operator Vector3 (Vector2 v) { return new Vector3 (v.x, v.y, 0); }
		public static implicit operator Vector2 (Vector3 v) { return new Vector2 (v.x, v.y); }
		public bool Equals (Vector2 o) { return x.Equals (o.x) && y.Equals (o.y); }
		public override bool Equals (object o) { return o is Vector2 v && Equals (v); }
		public override int GetHashCode () { return HashCode.Combine (x, y); }
		public override string ToString () { return "(" + x.ToString ("0.#") + ", " + y.ToString ("0.#") + ")"; }
	}

	public struct Vector3 : IEquatable<Vector3> {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3 (0, 0, 0);
		public static Vector3 up => new Vector3 (0, 1, 0);
		public static Vector3 forward => new Vector3 (0, 0, 1);
		public float magnitude => (float)Math.Sqrt (x * x + y * y + z * z);
		public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator - (Vector3 a) { return new Vector3 (-a.x, -a.y, -a.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator * (float d, Vector3 a) { return a * d; }
		public static Vector3 operator / (Vector3 a, float d) { return new Vector3 (a.x / d, a.y / d, a.z / d); }
		public static bool operator == (Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
		public static bool operator != (Vector3 a, Vector3 b) { return !(a == b); }
		public bool Equals (Vector3 o) { return x.Equals (o.x) && y.Equals (o.y) && z.Equals (o.z); }
		public override bool Equals (object o) { return o is Vector3 v && Equals (v); }
		public override int GetHashCode () { return HashCode.Combine (x, y, z); }
		public override string ToString () { return "(" + x.ToString ("0.#") + ", " + y.ToString ("0.#") + ", " + z.ToString ("0.#") + ")"; }
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white => new Color (1, 1, 1);

		public static Color HSVToRGB (float h, float s, float v) {
			h = (h - (float)Math.Floor (h)) * 6;
			int i = (int)h % 6;
			float f = h - (int)h, p = v * (1 - s), q = v * (1 - s * f), t = v * (1 - s * (1 - f));
			var c = new[] { (v, t, p), (q, v, p), (p, v, t), (p, q, v), (t, p, v), (v, p, q) } [i];
			return new Color (c.Item1, c.Item2, c.Item3);
		}

		public override string ToString () { return "RGBA(" + r.ToString ("0.00") + ", " + g.ToString ("0.00") + ", " + b.ToString ("0.00") + ", " + a.ToString ("0.00") + ")"; }
	}

	public struct Color32 {
		public byte r, g, b, a;
		public Color32 (byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color (Color32 c) { return new Color (c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
	}

	public static class Mathf {
		public const float PI = (float)Math.PI;
		public static float Abs (float f) { return Math.Abs (f); }
		public static float Round (float f) { return (float)Math.Round (f); }
		public static int FloorToInt (float f) { return (int)Math.Floor (f); }
		public static int CeilToInt (float f) { return (int)Math.Ceiling (f); }
		public static float Clamp (float value, float min, float max) { return Math.Min (Math.Max (value, min), max); }
	}

	public static class Random {
		static System.Random random = new System.Random ();
		/// <summary>The maximum is excluded.</summary>
		public static int Range (int min, int max) { return max <= min ? min : random.Next (min, max); }
		/// <summary>
		/// NextDouble stays below 1, so max is never reached, while Unity's float Range includes
		/// max.
		/// </summary>
		public static float Range (float min, float max) { return min + (max - min) * value; }
		/// <summary>
		/// In [0, 1), while Unity's Random.value can also give 1.
		/// </summary>
		public static float value => (float)random.NextDouble ();

		public static Vector2 insideUnitCircle {
			get {
				double a = random.NextDouble () * 2 * Math.PI, r = Math.Sqrt (random.NextDouble ());
				return new Vector2 ((float)(r * Math.Cos (a)), (float)(r * Math.Sin (a)));
			}
		}

		public static Color ColorHSV (float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax) {
			return Color.HSVToRGB (Range (hueMin, hueMax), Range (saturationMin, saturationMax), Range (valueMin, valueMax));
		}
	}
}
