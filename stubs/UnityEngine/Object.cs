// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform): only what the project's scripts call. Not the engine itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string _name;

		public virtual string name { get { return _name; } set { _name = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

		public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().Name + ")"; }

		/// <summary>
		/// Destroys at once, so the object already compares equal to null on the next line; Unity
		/// delays destruction until after the current Update loop.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (IsNull(obj))
				return;
			if (obj is GameObject go)
				go.DestroyHierarchy();
			else if (obj is Component c)
				c.gameObject.DestroyComponent(c);
			else
				obj.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go)
				go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject go = original as GameObject;
			// Any original that is not a GameObject, a component included, is rejected here; Unity
			// also accepts a component, clones its whole GameObject and returns the copied
			// component.
			if (go == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject clone = go.Clone(null);
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			clone.Activate();
			return clone;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in GameObject.all.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (type.IsInstanceOfType(c))
							return c;
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool dontDestroyOnLoad;
		bool _activeSelf = true;

		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			components.Add(new Transform { gameObject = this });
			all.Add(this);
		}

		public Transform transform { get { return (Transform) components[0]; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get { return !destroyed && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value)
				return;
			if (value)
			{
				_activeSelf = true;
				Activate();
			}
			else
			{
				_activeSelf = false;
				foreach (MonoBehaviour b in Behaviours())
				{
					Host.StopCoroutines(b);
					b.SetEnabledState(false);
				}
			}
		}

		/// <summary>
		/// Wakes the components under this object that are now active, as the engine does when an
		/// object is added or becomes active.
		/// </summary>
		internal void Activate()
		{
			if (!activeInHierarchy)
				return;
			foreach (MonoBehaviour b in Behaviours())
				if (b.gameObject.activeInHierarchy && !b.destroyed)
					b.Wake();
		}

		internal IEnumerable<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> result = components.OfType<MonoBehaviour>().ToList();
			foreach (Transform child in transform.children.ToArray())
				result.AddRange(child.gameObject.Behaviours());
			return result;
		}

		public T AddComponent<T>() where T : Component { return (T) AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = (Component) Activator.CreateInstance(type, true);
			c.gameObject = this;
			Serializer.FillSerializedFields(c);
			components.Add(c);
			if (c is MonoBehaviour b && activeInHierarchy)
				b.Wake();
			return c;
		}

		public T GetComponent<T>() { return (T) (object) GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		}

		public Component[] GetComponents(Type type)
		{
			return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Component c = t.gameObject.GetComponent(typeof(T));
				if (c != null)
					return (T) (object) c;
			}
			return default(T);
		}

		public void SendMessage(string methodName, object value = null)
		{
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
				Host.Send(b, methodName, value);
		}

		public static GameObject Find(string name)
		{
			// Matches the exact name only; Unity's Find also accepts a path with '/' separators.
			return all.FirstOrDefault(go => go.activeInHierarchy && go.name == name);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return all.Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindGameObjectsWithTag(tag).FirstOrDefault();
		}

		internal GameObject Clone(Transform parent)
		{
			GameObject clone = new GameObject(parent == null ? name + "(Clone)" : name) { tag = tag, _activeSelf = _activeSelf };
			clone.transform.parent = parent;
			clone.transform.position = transform.position;
			clone.transform.rotation = transform.rotation;
			foreach (Component c in components.Skip(1))
			{
				Component copy = c.CloneComponent();
				copy.gameObject = clone;
				clone.components.Add(copy);
			}
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.Clone(clone.transform);
			return clone;
		}

		internal void DestroyHierarchy()
		{
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.DestroyHierarchy();
			foreach (Component c in components.Skip(1).ToArray())
				DestroyComponent(c);
			destroyed = transform.destroyed = true;
			transform.parent = null;
			all.Remove(this);
		}

		internal void DestroyComponent(Component c)
		{
			if (c.destroyed)
				return;
			if (c is MonoBehaviour b)
			{
				Host.StopCoroutines(b);
				b.SetEnabledState(false);
				if (b.awoken)
					Host.Send(b, "OnDestroy");
			}
			c.destroyed = true;
			components.Remove(c);
		}
	}

	public class Component : Object
	{
		GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }

		public Transform transform { get { return _gameObject.transform; } }

		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }

		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }

		public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }

		internal virtual Component CloneComponent() { return (Component) MemberwiseClone(); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				MonoBehaviour b = this as MonoBehaviour;
				if (b != null && b.awoken)
					b.SetEnabledState(isActiveAndEnabled);
			}
		}

		public bool isActiveAndEnabled { get { return _enabled && !destroyed && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		bool enabledSent;

		internal void Wake()
		{
			if (!awoken)
			{
				awoken = true;
				Host.Send(this, "Awake");
			}
			SetEnabledState(isActiveAndEnabled);
		}

		/// <summary>
		/// Sends OnEnable or OnDisable when the component's enabled state really changes.
		/// </summary>
		internal void SetEnabledState(bool on)
		{
			if (enabledSent == on || destroyed)
				return;
			enabledSent = on;
			Host.Send(this, on ? "OnEnable" : "OnDisable");
		}

		internal override Component CloneComponent()
		{
			MonoBehaviour copy = (MonoBehaviour) base.CloneComponent();
			copy.awoken = copy.started = copy.enabledSent = false;
			return copy;
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Host.StartCoroutine(this, routine);
		}
	}

	public sealed class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;

		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;

		public Transform parent
		{
			get { return _parent; }
			set
			{
				_parent?.children.Remove(this);
				_parent = value;
				_parent?.children.Add(this);
			}
		}

		public Transform root { get { return _parent == null ? this : _parent.root; } }

		public Transform Find(string name)
		{
			// Looks only at direct children, by exact name; Unity's Transform.Find also follows a
			// '/'-separated path down the hierarchy.
			return children.FirstOrDefault(c => c.name == name);
		}

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
	}

	public class ScriptableObject : Object { }

	public sealed class Coroutine
	{
		internal bool done;
	}

	public class WaitForSecondsRealtime
	{
		internal readonly float seconds;

		public WaitForSecondsRealtime(float time) { seconds = time; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	/// <summary>
	/// Gives a new component's serialized fields the values the engine's serializer gives them:
	/// a class marked Serializable, an array or a List is never null.
	/// </summary>
	internal static class Serializer
	{
		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly)
						yield return f;
		}

		internal static void FillSerializedFields(object obj)
		{
			foreach (FieldInfo f in SerializedFields(obj.GetType()))
				if (f.GetValue(obj) == null && NewValue(f.FieldType) is object value)
				{
					f.SetValue(obj, value);
					if (!f.FieldType.IsArray && !f.FieldType.IsGenericType)
						FillSerializedFields(value);
				}
		}

		internal static object NewValue(Type type)
		{
			if (type.IsArray)
				return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(type);
			if (type.IsClass && type.IsSerializable && !typeof(Object).IsAssignableFrom(type) && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type))
				return Activator.CreateInstance(type, true);
			return null;
		}
	}
}
