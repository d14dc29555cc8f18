// Stand-in for the Unity engine: Vector3 and Quaternion (angles in degrees, Euler order z, x, y as in Unity).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Defines no == operator, so vectors cannot be compared with ==, unlike Unity, where == means
	/// approximately equal.
	/// </summary>
	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 forward => new Vector3 (0, 0, 1);
		public float magnitude => MathF.Sqrt (Dot (this, this));
		public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : new Vector3 ();

		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => a + b * -1;
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);
		public static float Dot (Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static float Distance (Vector3 a, Vector3 b) => (a - b).magnitude;
		internal static Vector3 Cross (Vector3 a, Vector3 b) => new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

		public static Vector3 MoveTowards (Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			var distance = Distance (current, target);
			return distance <= maxDistanceDelta ? target : current + (target - current) * (maxDistanceDelta / distance);
		}
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity => new Quaternion (0, 0, 0, 1);

		public static Quaternion operator * (Quaternion a, Quaternion b) => new Quaternion (
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator * (Quaternion q, Vector3 v)
		{
			var axis = new Vector3 (q.x, q.y, q.z);
			var t = Vector3.Cross (axis, v) * 2;
			return v + t * q.w + Vector3.Cross (axis, t);
		}

		public static Quaternion Inverse (Quaternion q) => new Quaternion (-q.x, -q.y, -q.z, q.w);

		public static Quaternion Euler (float x, float y, float z) => turn (y, new Vector3 (0, 1, 0)) * turn (x, new Vector3 (1, 0, 0)) * turn (z, Vector3.forward);

		static Quaternion turn (float degrees, Vector3 axis)
		{
			var half = degrees * MathF.PI / 360;
			axis = axis * MathF.Sin (half);
			return new Quaternion (axis.x, axis.y, axis.z, MathF.Cos (half));
		}

		public Vector3 eulerAngles => new Vector3 (
			degrees (MathF.Asin (Math.Clamp (2 * (w * x - y * z), -1, 1))),
			degrees (MathF.Atan2 (2 * (w * y + x * z), 1 - 2 * (x * x + y * y))),
			degrees (MathF.Atan2 (2 * (w * z + x * y), 1 - 2 * (x * x + z * z))));

		static float degrees (float radians) => (radians * 180 / MathF.PI + 360) % 360;

		public static Quaternion LookRotation (Vector3 forward)
		{
			var f = forward.normalized;
			return Euler (-MathF.Asin (Math.Clamp (f.y, -1, 1)) * 180 / MathF.PI, MathF.Atan2 (f.x, f.z) * 180 / MathF.PI, 0);
		}

		public static Quaternion Slerp (Quaternion a, Quaternion b, float t)
		{
			t = Math.Clamp (t, 0, 1);
			var dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			var sign = dot < 0 ? -1 : 1;
			var angle = MathF.Acos (MathF.Min (dot * sign, 1));
			var sin = MathF.Sin (angle);
			float wa = sin < 1e-4f ? 1 - t : MathF.Sin ((1 - t) * angle) / sin, wb = (sin < 1e-4f ? t : MathF.Sin (t * angle) / sin) * sign;
			return new Quaternion (wa * a.x + wb * b.x, wa * a.y + wb * b.y, wa * a.z + wb * b.z, wa * a.w + wb * b.w);
		}
	}
}
