// Stand-in for the Unity engine: the host's side of it, holding the scene and running its frames.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		internal static List<Object> doomed = new List<Object>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		// Set once a script has called Application.Quit.
		public static bool quit { get; internal set; }

		/// <summary>
		/// Empties the scene and sets the clock back to zero.
		/// </summary>
		public static void Clear()
		{
			objects.Clear();
			components.Clear();
			doomed.Clear();
			touching.Clear();
			Time.time = 0;
			Input.pressed = null;
			quit = false;
		}

		/// <summary>
		/// Holds the key down for the next frame.
		/// </summary>
		public static void Press(KeyCode key)
		{
			Input.pressed = key;
		}

		/// <summary>
		/// One frame: Start, Update, movement, contacts, then the destroys; then the clock moves on.
		/// </summary>
		public static void Frame()
		{
			foreach (MonoBehaviour m in components.OfType<MonoBehaviour>().ToList())
			{
				if (Runs(m) && m.enabled && !m.started)
				{
					m.started = true;
					Send(m, "Start");
				}
			}
			foreach (MonoBehaviour m in components.OfType<MonoBehaviour>().ToList())
			{
				if (Runs(m) && m.enabled && m.started)
					Send(m, "Update");
			}
			foreach (Rigidbody body in components.OfType<Rigidbody>().Where(Runs))
				body.transform.position += body.velocity * Time.deltaTime;
			foreach (NavMeshAgent agent in components.OfType<NavMeshAgent>().Where(Runs))
			{
				if (!agent.enabled || agent.destination == null)
					continue;
				Vector3 way = agent.destination.Value - agent.transform.position;
				float step = agent.speed * Time.deltaTime;
				agent.transform.position = way.magnitude <= step ? agent.destination.Value : agent.transform.position + way.normalized * step;
			}
			Touch();
			foreach (Object o in doomed)
				Remove(o);
			doomed.Clear();
			Input.pressed = null;
			Time.time += Time.deltaTime;
		}

		static bool Runs(Component c)
		{
			return !c.destroyed && c.gameObject.activeSelf;
		}

		/// <summary>
		/// Sends enter messages for the boxes that have come to overlap, and OnTriggerExit for the
		/// trigger overlaps that have ended; an object deactivated or destroyed just drops out.
		/// </summary>
		static void Touch()
		{
			List<Collider> colliders = components.OfType<Collider>().Where(Runs).ToList();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					if (Overlap(colliders[i], colliders[j]))
						now.Add((colliders[i], colliders[j]));
				}
			}
			foreach ((Collider a, Collider b) in now.Where(pair => !touching.Contains(pair)).ToList())
			{
				if (a.isTrigger || b.isTrigger)
				{
					SendAll(a, "OnTriggerEnter", b);
					SendAll(b, "OnTriggerEnter", a);
				}
				else
				{
					SendAll(a, "OnCollisionEnter", new Collision { collider = b });
					SendAll(b, "OnCollisionEnter", new Collision { collider = a });
				}
			}
			foreach ((Collider a, Collider b) in touching.Where(pair => !now.Contains(pair)).ToList())
			{
				if ((a.isTrigger || b.isTrigger) && Runs(a) && Runs(b))
				{
					SendAll(a, "OnTriggerExit", b);
					SendAll(b, "OnTriggerExit", a);
				}
			}
			touching = now;
		}

		static bool Overlap(Collider a, Collider b)
		{
			Vector3 gap = a.transform.position - b.transform.position;
			Vector3 sa = a.transform.localScale;
			Vector3 sb = b.transform.localScale;
			return System.Math.Abs(gap.x) * 2 < a.size.x * sa.x + b.size.x * sb.x
				&& System.Math.Abs(gap.y) * 2 < a.size.y * sa.y + b.size.y * sb.y
				&& System.Math.Abs(gap.z) * 2 < a.size.z * sa.z + b.size.z * sb.z;
		}

		static void SendAll(Collider to, string message, object argument)
		{
			foreach (MonoBehaviour m in to.gameObject.components.OfType<MonoBehaviour>().ToList())
				Send(m, message, argument);
		}

		// Messages are found by name, private methods too; what they throw is not caught.
		internal static void Send(Component c, string message, params object[] arguments)
		{
			MethodInfo method = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			method?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, arguments, null);
		}

		static void Remove(Object o)
		{
			if (o is GameObject gone)
			{
				foreach (Transform child in gone.transform.children.ToList())
					Remove(child.gameObject);
				gone.transform.parent = null;
				gone.transform.destroyed = true;
				foreach (Component c in gone.components)
					c.destroyed = true;
				components.RemoveAll(c => c.gameObject == gone);
				objects.Remove(gone);
			}
			else if (o is Component c)
			{
				c.gameObject.components.Remove(c);
				components.Remove(c);
			}
			o.destroyed = true;
		}
	}
}
