// Stand-in for the Unity engine, written from the game's callers: vectors, rotations, bounds,
// colours and random numbers. It lets the scripts run; it is not Unity.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		/// <summary>
		/// This stub compares exactly, whereas Unity's Vector2 == treats vectors closer than about
		/// 1e-5 as equal.
		/// </summary>
		public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
		public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

		public static float Distance(Vector2 a, Vector2 b)
		{
			return MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 up => new Vector3(0, 1, 0);

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
		public static Vector3 operator /(Vector3 a, float f) => new Vector3(a.x / f, a.y / f, a.z / f);

		// Equal within a small distance, so float error doesn't tell two points apart.
		public static bool operator ==(Vector3 a, Vector3 b)
		{
			var d = a - b;
			return d.x * d.x + d.y * d.y + d.z * d.z < 1e-10f;
		}

		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
	}

	public struct Vector4
	{
		public float x, y, z, w;

		public Vector4(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
	}

	// Rotations; Euler angles in degrees, turned about z, then x, then y.
	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			var half = angle * MathF.PI / 360;
			var length = MathF.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
			var s = MathF.Sin(half) / length;
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(half));
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, new Vector3(0, 0, 1));
		}

		public Vector3 eulerAngles
		{
			get
			{
				var pitch = MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1));
				var yaw = MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
				var roll = MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
				return new Vector3(Degrees(pitch), Degrees(yaw), Degrees(roll));
			}
		}

		// In [0, 360).
		private static float Degrees(float radians)
		{
			var degrees = radians * 180 / MathF.PI;
			return degrees < 0 ? degrees + 360 : degrees;
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			var p = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
			return new Vector3(p.x, p.y, p.z);
		}
	}

	public static class Mathf
	{
		public static int Abs(int value) => Math.Abs(value);
		public static float Floor(float f) => MathF.Floor(f);
		public static float Ceil(float f) => MathF.Ceiling(f);
		public static float Pow(float f, float p) => MathF.Pow(f, p);
		public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);

		// Equal within a millionth of the larger value (or of 1 near zero).
		public static bool Approximately(float a, float b)
		{
			// Near zero, this stub allows a gap of up to 1e-6, while Unity's floor there is a few
			// times float.Epsilon. So 0 and 1e-7 are equal here but not in Unity.
			return MathF.Abs(a - b) <= 1e-6f * MathF.Max(1, MathF.Max(MathF.Abs(a), MathF.Abs(b)));
		}
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.size = size;
		}

		public Vector3 extents => size / 2;
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			var length = MathF.Sqrt(direction.x * direction.x + direction.y * direction.y + direction.z * direction.z);
			// A zero direction gives NaN components here, while Unity's normalisation gives a zero
			// direction instead.
			this.direction = direction / length;
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static bool operator ==(Color x, Color y)
		{
			// This stub sums the absolute channel gaps against 1e-5, whereas Unity compares
			// colours as Vector4s, equal when their squared distance is under 1e-10.
			return MathF.Abs(x.r - y.r) + MathF.Abs(x.g - y.g) + MathF.Abs(x.b - y.b) + MathF.Abs(x.a - y.a) < 1e-5f;
		}

		public static bool operator !=(Color x, Color y) => !(x == y);
	}

	public static class Random
	{
		private static readonly System.Random random = new System.Random();

		public static float value => (float)random.NextDouble();

		private static float Range(float min, float max) => min + value * (max - min);

		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax,
			float valueMin, float valueMax, float alphaMin = 1, float alphaMax = 1)
		{
			var h = Range(hueMin, hueMax) * 6;
			var s = Range(saturationMin, saturationMax);
			var v = Range(valueMin, valueMax);
			// Each channel is v, dimmed by s where the hue wheel leaves it out.
			float Channel(float n)
			{
				var k = (n + h) % 6;
				return v - v * s * Math.Clamp(MathF.Min(k, 4 - k), 0, 1);
			}
			return new Color(Channel(5), Channel(3), Channel(1), Range(alphaMin, alphaMax));
		}
	}
}
