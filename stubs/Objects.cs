// Stand-in for the Unity engine (UnityEngine): objects, components, the transform hierarchy and
// Instantiate / Destroy / Find. Only what the game's scripts call; the host runs it (Host.cs).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityHost;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		internal bool destroyed;
		string objectName;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

		public override bool Equals(object other) { return ReferenceEquals(this, other); }

		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

		/// <summary>
		/// Gives the bare name in this stub, unlike Unity, which appends the type in parentheses.
		/// </summary>
		public override string ToString() { return name; }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(source, map);
			foreach (var pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields((Component)pair.Key, (Component)pair.Value, map);
				}
			}
			clone.name = source.name + "(Clone)";
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			Host.Awaken(clone);
			return (T)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			Transform t = (Transform)Activator.CreateInstance(source.transform.GetType());
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			if (source.transform is RectTransform)
			{
				((RectTransform)t).offsetMin = ((RectTransform)source.transform).offsetMin;
			}
			GameObject go = new GameObject(source.name, t);
			go.tag = source.tag;
			go.active = source.active;
			map[source] = go;
			map[source.transform] = t;
			foreach (Component c in source.components)
			{
				if (c is Transform)
				{
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
			{
				CloneTree(child.gameObject, map).transform.SetParentLocal(t);
			}
			return go;
		}

		/// <summary>
		/// Every instance field is copied, private and non-serialized ones included, and references
		/// to objects that are neither Unity objects nor arrays end up shared by original and
		/// clone; Unity copies only serialized fields.
		/// </summary>
		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			for (Type type = from.GetType(); type != typeof(Component); type = type.BaseType)
			{
				if (type == typeof(MonoBehaviour))
				{
					continue;
				}
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					field.SetValue(to, MapValue(field.GetValue(from), map));
				}
			}
		}

		static object MapValue(object value, Dictionary<object, object> map)
		{
			object mapped;
			if (value is Object && map.TryGetValue(value, out mapped))
			{
				return mapped;
			}
			Array array = value as Array;
			if (array == null)
			{
				return value;
			}
			Array copy = (Array)array.Clone();
			for (int i = 0; i < copy.Length; i++)
			{
				copy.SetValue(MapValue(copy.GetValue(i), map), i);
			}
			return copy;
		}

		public static void Destroy(Object obj, float t = 0)
		{
			Host.Destroy(obj, t);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Host.objects)
			{
				if (!go.destroyed && go.activeInHierarchy)
				{
					foreach (Component c in go.components)
					{
						if (type.IsInstanceOfType(c))
						{
							return c;
						}
					}
				}
			}
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool isAsset;
		/// <summary>
		/// Any string can be assigned here, while Unity throws for a tag that is not defined in the
		/// project.
		/// </summary>
		public string tag = "Untagged";
		public readonly Transform transform;

		/// <summary>Host side: a new scene object, with a RectTransform where a component asks for one.</summary>
		public GameObject(string name, params Type[] componentTypes)
			: this(name, Array.IndexOf(componentTypes, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform())
		{
			foreach (Type type in componentTypes)
			{
				if (type != typeof(RectTransform))
				{
					AddComponent(type);
				}
			}
		}

		internal GameObject(string name, Transform t)
		{
			this.name = name;
			transform = t;
			t.gameObject = this;
			components.Add(t);
			Host.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (active == value)
			{
				return;
			}
			active = value;
			if (value && activeInHierarchy)
			{
				Host.Awaken(this);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour && activeInHierarchy)
			{
				Host.Awaken((MonoBehaviour)c);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T && !c.destroyed)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			Collect(this, found, includeInactive);
			return found.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> found, bool includeInactive)
		{
			if (!includeInactive && !go.active)
			{
				return;
			}
			foreach (Component c in go.components)
			{
				if (c is T && !c.destroyed)
				{
					found.Add((T)(object)c);
				}
			}
			foreach (Transform child in go.transform.children)
			{
				Collect(child.gameObject, found, includeInactive);
			}
		}

		/// <summary>
		/// Only a whole name is matched here; Unity treats a name containing '/' as a path through
		/// the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Host.objects)
			{
				if (!go.destroyed && go.name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Host.Send(new List<GameObject> { this }, methodName, value, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			var targets = new List<GameObject>();
			for (Transform t = transform; t != null; t = t.parent)
			{
				targets.Add(t.gameObject);
			}
			Host.Send(targets, methodName, value, options);
		}

		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			var targets = new List<Transform>(GetComponentsInChildren<Transform>());
			Host.Send(targets.ConvertAll(t => t.gameObject), methodName, value, options);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			gameObject.SendMessage(methodName, value, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			gameObject.SendMessageUpwards(methodName, value, options);
		}

		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			gameObject.BroadcastMessage(methodName, value, options);
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field in this stub: changing it calls nothing, unlike Unity, where enabling or
		/// disabling calls OnEnable or OnDisable.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public void Invoke(string methodName, float time)
		{
			Host.Invoke(this, methodName, time);
		}
	}

	public class Transform : Component
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		/// <summary>As Unity's setter: the world position and rotation are kept.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			// World position and rotation are restored but localScale is kept as it was, unlike
			// Unity, which also adjusts the local scale so the world scale stays the same.
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				SetParentLocal(value);
				position = p;
				rotation = r;
			}
		}

		internal void SetParentLocal(Transform value)
		{
			if (parentTransform != null)
			{
				parentTransform.children.Remove(this);
			}
			parentTransform = value;
			if (value != null)
			{
				value.children.Add(this);
			}
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentTransform == null ? local : parentTransform.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotation) * (local - localPosition);
			return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public void Translate(float x, float y, float z)
		{
			position += rotation * new Vector3(x, y, z);
		}

		public void Rotate(float x, float y, float z)
		{
			localRotation = localRotation * Quaternion.Euler(x, y, z);
		}

		public void LookAt(Vector3 worldPosition)
		{
			rotation = Quaternion.LookRotation(worldPosition - position);
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 offsetMin;
	}
}
