// Stand-in for the Unity engine: the values, components and services that the scripts call.
using System;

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

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

		internal float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

		// A vector too short to have a direction normalizes to zero.
		public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : new Vector3();

		public static float Distance(Vector3 a, Vector3 b)
		{
			return (a - b).magnitude;
		}
	}

	/// <summary>
	/// Holds only the direction it faces; nothing here turns by it.
	/// </summary>
	public struct Quaternion
	{
		internal Vector3 forward;

		public static Quaternion LookRotation(Vector3 forward)
		{
			return new Quaternion { forward = forward.normalized };
		}
	}

	public class Material : Object
	{
	}

	public class Renderer : Component
	{
		public Material material;
	}

	/// <summary>
	/// Moves its object by velocity each frame.
	/// </summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity;
	}

	/// <summary>
	/// A box of size times the object's localScale around its position.
	/// </summary>
	public class Collider : Component
	{
		public bool isTrigger;
		public Vector3 size = new Vector3(1, 1, 1);
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
	}

	/// <summary>
	/// Walks its object straight toward the destination at speed; there is no mesh to path over.
	/// </summary>
	public class NavMeshAgent : Behaviour
	{
		public float speed;
		internal Vector3? destination;

		public void SetDestination(Vector3 target)
		{
			destination = target;
		}
	}

	public class GUIText : Behaviour
	{
		public string text;
	}

	public static class Time
	{
		// The game clock advances by this fixed step each frame.
		public const float deltaTime = 0.02f;

		public static float time { get; internal set; }
	}

	public static class Random
	{
		static readonly System.Random source = new System.Random();

		// The maximum is excluded.
		public static int Range(int min, int max)
		{
			return source.Next(min, max);
		}

		public static float Range(float min, float max)
		{
			return min + (float)source.NextDouble() * (max - min);
		}
	}

	public enum KeyCode
	{
		Escape
	}

	public static class Input
	{
		internal static KeyCode? pressed;

		public static bool GetKeyDown(KeyCode key)
		{
			return pressed == key;
		}
	}

	public static class Application
	{
		public static void Quit()
		{
			Engine.quit = true;
		}
	}
}
