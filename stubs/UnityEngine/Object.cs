// Stand-in for the Unity engine: objects, components and transforms, as far as the scripts use them.
using System.Collections.Generic;

namespace UnityEngine
{
#pragma warning disable 660, 661 // Equals stays by reference, as the engine's does
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		static bool Gone(Object o)
		{
			return o is null || o.destroyed;
		}

		// As in the engine, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			return ReferenceEquals(a, b) || Gone(a) && Gone(b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		/// <summary>
		/// Clones a GameObject with its components' field values; the clone wakes anew unless the
		/// original is inactive.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			GameObject source = (GameObject)original;
			GameObject clone = new GameObject(source.name);
			clone.tag = source.tag;
			clone.SetActive(source.activeSelf);
			clone.transform.position = source.transform.position;
			clone.transform.rotation = source.transform.rotation;
			clone.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				Component copy = (Component)c.MemberwiseClone();
				copy.awake = copy.started = false;
				clone.Attach(copy);
			}
			clone.Wake();
			return clone;
		}

		/// <summary>
		/// Destroys a GameObject with its children, or a single component, at the end of the frame.
		/// </summary>
		public static void Destroy(Object o)
		{
			Engine.doomed.Add(o);
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public Transform transform;
		internal List<Component> components = new List<Component>();

		public bool activeSelf { get; private set; } = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			Engine.objects.Add(this);
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
			Wake();
		}

		// Awake runs once, when a component is first on an active object.
		internal void Wake()
		{
			foreach (Component c in components.ToArray())
			{
				if (activeSelf && !c.awake)
				{
					c.awake = true;
					Engine.Send(c, "Awake");
				}
			}
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			Engine.components.Add(c);
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
			{
				if (c is T found && !c.destroyed)
					return found;
			}
			return null;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			Attach(c);
			Wake();
			return c;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] found = FindGameObjectsWithTag(tag);
			return found.Length > 0 ? found[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.objects.FindAll(o => o.activeSelf && o.tag == tag).ToArray();
		}
	}

	public class Component : Object
	{
		internal bool awake;
		internal bool started;

		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public Renderer renderer => GetComponent<Renderer>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
	}

	/// <summary>
	/// A child keeps its offset from its parent; rotation and scale do not carry over to children.
	/// </summary>
	public class Transform : Component
	{
		Transform parentTransform;
		Vector3 offset;
		internal List<Transform> children = new List<Transform>();
		public Quaternion rotation;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Vector3 position
		{
			get { return parentTransform == null ? offset : parentTransform.position + offset; }
			set { offset = parentTransform == null ? value : value - parentTransform.position; }
		}

		// Setting the parent keeps the world position.
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 world = position;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = world;
			}
		}

		public Transform root => parentTransform == null ? this : parentTransform.root;

		public List<Transform>.Enumerator GetEnumerator()
		{
			return children.GetEnumerator();
		}
	}
}
