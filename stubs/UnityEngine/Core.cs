// Stand-in for the Unity engine, written from the game's callers: objects, components,
// the frame loop and coroutines. It lets the scripts run; it is not Unity.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		// Unity's null rule: a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			var aNull = a is null || a.destroyed;
			var bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		protected virtual Object Copy()
		{
			return (Object)MemberwiseClone();
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)original.Copy();
		}

		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			var clone = Instantiate(original);
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			return clone;
		}

		// Destroys an object at the end of the frame; a GameObject with its components and children.
		public static void Destroy(Object obj)
		{
			Host.toDestroy.Add(obj);
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		public bool isStatic;
		public bool activeSelf = true;
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Host.objects.Add(this);
		}

		internal bool ActiveInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.ActiveInHierarchy);

		public void SetActive(bool value)
		{
			activeSelf = value;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T();
			Attach(component);
			return component;
		}

		private void Attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T[] GetComponents<T>()
		{
			return components.OfType<T>().ToArray();
		}

		// A copy with copies of the components, their fields copied as they are; no parent.
		protected override Object Copy()
		{
			var clone = new GameObject(name + "(Clone)") { tag = tag, layer = layer, isStatic = isStatic, activeSelf = activeSelf };
			clone.transform.position = transform.position;
			clone.transform.rotation = transform.rotation;
			foreach(var component in components.Skip(1))
			{
				var copy = (Component)component.CopyComponent();
				if(copy is MonoBehaviour behaviour)
				{
					behaviour.started = false;
				}
				clone.Attach(copy);
			}
			return clone;
		}

		public static GameObject Find(string name)
		{
			return Host.objects.FirstOrDefault(o => o.name == name && o.ActiveInHierarchy);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		internal Object CopyComponent()
		{
			return Copy();
		}

		public T GetComponent<T>()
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
		internal bool started;

		// Runs the routine to its first yield at once; the rest runs in later frames.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var coroutine = new Coroutine { owner = this, routine = routine };
			if(coroutine.Step())
			{
				Host.coroutines.Add(coroutine);
			}
			return coroutine;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Host.coroutines.RemoveAll(c => c.routine == routine);
		}
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal int frame;
		internal float until;

		// Moves to the next yield and notes what it waits for; false once the routine ends.
		internal bool Step()
		{
			if(!routine.MoveNext())
			{
				return false;
			}
			frame = Host.frame;
			until = routine.Current is WaitForSeconds wait ? Time.timeSinceLevelLoad + wait.seconds : 0;
			return true;
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		private Transform parentTr;
		private readonly List<Transform> children = new List<Transform>();

		public Transform parent
		{
			get => parentTr;
			set
			{
				parentTr?.children.Remove(this);
				parentTr = value;
				value?.children.Add(this);
			}
		}

		public int childCount => children.Count;

		public Vector3 forward => rotation * new Vector3(0, 0, 1);

		// World values only: there is no local space in this stand-in.
		public Vector3 localEulerAngles
		{
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value.x, value.y, value.z);
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		// Finds a child by name, active or not.
		public Transform Find(string name)
		{
			return children.FirstOrDefault(c => c.gameObject.name == name);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			var turn = Quaternion.AngleAxis(angle, axis);
			position = point + turn * (position - point);
			rotation = turn * rotation;
		}
	}

	// What the host calls in Unity's place (not Unity API).
	public static class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> toDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static int frame;

		// Empties the scene and starts time and input anew.
		public static void Reset()
		{
			objects.Clear();
			toDestroy.Clear();
			coroutines.Clear();
			Input.buttons.Clear();
			frame = 0;
			Time.timeSinceLevelLoad = 0;
		}

		// One frame: Start once for each new behaviour, Update for each enabled one on an active
		// object, then coroutines, then pending Destroys; then time moves on 1/60 s.
		public static void RunFrame()
		{
			frame++;
			var behaviours = objects.Where(o => o.ActiveInHierarchy)
				.SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
			foreach(var behaviour in behaviours.Where(b => !b.started))
			{
				behaviour.started = true;
				Call(behaviour, "Start");
			}
			foreach(var behaviour in behaviours)
			{
				Call(behaviour, "Update");
			}

			foreach(var coroutine in coroutines.ToList())
			{
				if(coroutine.owner == null)
				{
					coroutines.Remove(coroutine);
				}
				else if(coroutine.frame < frame && Time.timeSinceLevelLoad >= coroutine.until && !coroutine.Step())
				{
					coroutines.Remove(coroutine);
				}
			}

			foreach(var obj in toDestroy.ToList())
			{
				if(obj is GameObject go)
				{
					Remove(go);
				}
				obj.destroyed = true;
			}
			toDestroy.Clear();
			Time.timeSinceLevelLoad += 1f / 60;
		}

		private static void Call(MonoBehaviour behaviour, string method)
		{
			behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				?.Invoke(behaviour, null);
		}

		private static void Remove(GameObject go)
		{
			go.destroyed = true;
			objects.Remove(go);
			go.components.ForEach(c => c.destroyed = true);
			for(var i = go.transform.childCount - 1; i >= 0; i--)
			{
				Remove(go.transform.GetChild(i).gameObject);
			}
			go.transform.parent = null;
		}
	}
}
