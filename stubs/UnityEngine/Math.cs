// Stand-in for the Unity engine, not the engine itself: vectors, rotations, time and logging, with
// the maths handed on to System.Numerics. Only the members that src/ calls.
using System;

namespace UnityEngine {

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		internal System.Numerics.Vector3 n { get { return new System.Numerics.Vector3(x, y, z); } }
		internal static Vector3 from(System.Numerics.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 left { get { return new Vector3(-1, 0, 0); } }

		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static float Distance(Vector3 a, Vector3 b) { return System.Numerics.Vector3.Distance(a.n, b.n); }
		public static float Dot(Vector3 a, Vector3 b) { return System.Numerics.Vector3.Dot(a.n, b.n); }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return from(a.n + b.n); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return from(a.n - b.n); }
		public static Vector3 operator -(Vector3 a) { return from(-a.n); }
		public static Vector3 operator *(Vector3 a, float d) { return from(a.n * d); }
		public static Vector3 operator *(float d, Vector3 a) { return from(a.n * d); }

		// Equal when closer than the engine's tolerance.
		public static bool operator ==(Vector3 a, Vector3 b) { return (a.n - b.n).LengthSquared() < 1e-10f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Vector3 && this == (Vector3)o; }
		public override int GetHashCode() { return n.GetHashCode(); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}

		public override string ToString() { return string.Format("({0:F2}, {1:F2})", x, y); }
	}

	public struct Quaternion {
		internal System.Numerics.Quaternion q;

		internal Quaternion(System.Numerics.Quaternion q) {
			this.q = q;
		}

		public static Quaternion identity { get { return new Quaternion(System.Numerics.Quaternion.Identity); } }

		/// <summary>Turns about z, then x, then y, as the engine's Euler angles do.</summary>
		internal static System.Numerics.Quaternion euler(Vector3 degrees) {
			return System.Numerics.Quaternion.CreateFromYawPitchRoll(degrees.y * Mathf.Deg2Rad, degrees.x * Mathf.Deg2Rad, degrees.z * Mathf.Deg2Rad);
		}

		public static Quaternion LookRotation(Vector3 forward) {
			return LookRotation(forward, Vector3.up);
		}

		/// <summary>
		/// z along forward, y as near upwards as it can be. When the two are parallel, x stays
		/// along world x, as a turn from world forward would leave it.
		/// </summary>
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
			System.Numerics.Vector3 z = System.Numerics.Vector3.Normalize(forward.n);
			System.Numerics.Vector3 x = System.Numerics.Vector3.Cross(upwards.n, z);
			if(x.LengthSquared() < 1e-12f)
				x = System.Numerics.Vector3.UnitX;
			x = System.Numerics.Vector3.Normalize(x);
			System.Numerics.Vector3 y = System.Numerics.Vector3.Cross(z, x);
			System.Numerics.Matrix4x4 m = new System.Numerics.Matrix4x4(x.X, x.Y, x.Z, 0, y.X, y.Y, y.Z, 0, z.X, z.Y, z.Z, 0, 0, 0, 0, 1);
			return new Quaternion(System.Numerics.Quaternion.Normalize(System.Numerics.Quaternion.CreateFromRotationMatrix(m)));
		}

		/// <summary>Gives to itself once it is within maxDegreesDelta.</summary>
		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta) {
			float dot = Math.Min(Math.Abs(System.Numerics.Quaternion.Dot(from.q, to.q)), 1f);
			float angle = MathF.Acos(dot) * 2 / Mathf.Deg2Rad;
			if(angle <= maxDegreesDelta)
				return to;
			return new Quaternion(System.Numerics.Quaternion.Slerp(from.q, to.q, maxDegreesDelta / angle));
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point) {
			return Vector3.from(System.Numerics.Vector3.Transform(point.n, rotation.q));
		}

		// Equal when the two rotations are within a tiny angle, as the engine compares them.
		public static bool operator ==(Quaternion a, Quaternion b) { return Math.Abs(System.Numerics.Quaternion.Dot(a.q, b.q)) > 1f - 1e-6f; }
		public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }
		public override bool Equals(object o) { return o is Quaternion && this == (Quaternion)o; }
		public override int GetHashCode() { return q.GetHashCode(); }
	}

	public struct Bounds {
		public Vector3 center;
		public Vector3 size;

		public Bounds(Vector3 center, Vector3 size) {
			this.center = center;
			this.size = size;
		}

		internal bool overlaps(Bounds other) {
			Vector3 d = center - other.center;
			return Math.Abs(d.x) * 2 < size.x + other.size.x && Math.Abs(d.y) * 2 < size.y + other.size.y && Math.Abs(d.z) * 2 < size.z + other.size.z;
		}
	}

	public static class Mathf {
		internal const float Deg2Rad = MathF.PI / 180;

		/// <summary>Below min gives min, else above max gives max, even when min is above max.</summary>
		public static int Clamp(int value, int min, int max) {
			if(value < min)
				value = min;
			else if(value > max)
				value = max;
			return value;
		}
	}

	/// <summary>Every frame is one fixed step.</summary>
	public static class Time {
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float deltaTime { get { return fixedDeltaTime; } }
	}

	public static class Debug {
		public static void LogError(object message) {
			Console.Error.WriteLine(message);
		}
	}

	public sealed class WaitForFixedUpdate {
	}

	public sealed class AddComponentMenu : Attribute {
		public AddComponentMenu(string menuName) {
		}
	}

	public sealed class ContextMenu : Attribute {
		public ContextMenu(string itemName) {
		}
	}

	public sealed class ExecuteInEditMode : Attribute {
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		internal readonly Type type;

		public RequireComponent(Type requiredComponent) {
			type = requiredComponent;
		}
	}
}
