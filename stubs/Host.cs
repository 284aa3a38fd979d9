// Stand-in for the Unity engine: the host side that Unity's player does and no script calls.
// It loads the scenes that the host registers, runs the frames on a simulated clock, calls the
// scripts' callbacks and messages by name, runs Invoke and Destroy, and a plain box physics.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Advertisements;
using Object = UnityEngine.Object;

namespace UnityHost
{
	public static class Host
	{
		public static List<GameObject> objects = new List<GameObject>();
		internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static List<Invocation> invokes = new List<Invocation>();
		static List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static string pendingScene;
		static bool building;
		static long invokeOrder;
		static double fixedTime;

		public const float FrameTime = 1f / 60;
		public static string sceneName;
		/// <summary>Every line printed through Debug.Log or a device call, for the tests.</summary>
		public static List<string> log = new List<string>();
		/// <summary>The names of the clips played, in order.</summary>
		public static List<string> sounds = new List<string>();
		public static int errors;
		public static bool echo = true;

		class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public double due;
			public long order;
		}

		/// <summary>Back to a fresh process: no objects, scenes, prefs, time or service state.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				MarkDestroyed(go);
			}
			objects.Clear();
			resources.Clear();
			scenes.Clear();
			invokes.Clear();
			destroys.Clear();
			contacts.Clear();
			log.Clear();
			sounds.Clear();
			errors = 0;
			pendingScene = sceneName = null;
			fixedTime = 0;
			Time.Reset();
			Input.Clear();
			PlayerPrefs.values.Clear();
			AudioListener.volume = 1;
			UnityEngine.Random.InitState(0);
			Social.Clear();
			Advertisement.Clear();
			Store.Clear();
		}

		public static void Print(string line)
		{
			log.Add(line);
			if (echo)
			{
				Console.WriteLine(line);
			}
		}

		public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }

		/// <summary>Builds assets (prefabs): they stay out of the scene and get no callbacks.</summary>
		public static void BuildAssets(Action build)
		{
			int first = objects.Count;
			building = true;
			build();
			building = false;
			for (int i = first; i < objects.Count; i++)
			{
				objects[i].isAsset = true;
			}
			objects.RemoveRange(first, objects.Count - first);
		}

		public static void AddResource(string name, Object asset) { resources[name] = asset; }

		public static void LoadScene(string name) { pendingScene = name; }

		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < frames; i++)
			{
				Frame();
			}
		}

		public static void Frame()
		{
			if (pendingScene != null)
			{
				LoadPendingScene();
			}
			Time.Advance(FrameTime);
			StartScripts();
			while (fixedTime + Time.fixedDeltaTime <= Time.time + 1e-6)
			{
				fixedTime += Time.fixedDeltaTime;
				Call("FixedUpdate");
				StepPhysics();
			}
			Call("Update");
			RunInvokes();
			Call("LateUpdate");
			RunDestroys();
			Input.Clear();
		}

		static void LoadPendingScene()
		{
			string name = pendingScene;
			pendingScene = null;
			foreach (GameObject go in objects)
			{
				MarkDestroyed(go);
			}
			objects.Clear();
			invokes.Clear();
			destroys.Clear();
			contacts.Clear();
			sceneName = name;
			building = true;
			scenes[name]();
			building = false;
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.destroyed && go.activeInHierarchy)
				{
					foreach (Component c in go.components.ToArray())
					{
						if (c is MonoBehaviour)
						{
							Awaken((MonoBehaviour)c);
						}
					}
				}
			}
		}

		internal static void Awaken(GameObject root)
		{
			foreach (MonoBehaviour script in root.GetComponentsInChildren<MonoBehaviour>())
			{
				Awaken(script);
			}
		}

		internal static void Awaken(MonoBehaviour script)
		{
			if (building || script.gameObject.isAsset || script.destroyed)
			{
				return;
			}
			if (!script.awoken)
			{
				script.awoken = true;
				Call(script, "Awake", null);
			}
			if (script.enabled)
			{
				Call(script, "OnEnable", null);
			}
		}

		static List<MonoBehaviour> Scripts()
		{
			var scripts = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.destroyed && go.activeInHierarchy)
				{
					foreach (Component c in go.components)
					{
						MonoBehaviour script = c as MonoBehaviour;
						if (script != null && script.enabled && script.awoken && !script.destroyed)
						{
							scripts.Add(script);
						}
					}
				}
			}
			return scripts;
		}

		static void StartScripts()
		{
			bool started = true;
			while (started)
			{
				started = false;
				foreach (MonoBehaviour script in Scripts())
				{
					if (!script.started)
					{
						script.started = started = true;
						Call(script, "Start", null);
					}
				}
			}
		}

		static void Call(string callback)
		{
			foreach (MonoBehaviour script in Scripts())
			{
				if (script.started && !script.destroyed && script.gameObject.activeInHierarchy)
				{
					Call(script, callback, null);
				}
			}
		}

		static MethodInfo Find(Type type, string name)
		{
			MethodInfo found;
			if (methods.TryGetValue((type, name), out found))
			{
				return found;
			}
			for (Type t = type; found == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && (found == null || m.GetParameters().Length == 1))
					{
						found = m;
					}
				}
			}
			methods[(type, name)] = found;
			return found;
		}

		/// <summary>Calls the script's method of that name, with the argument where it takes one.
		/// False where it has none. An exception is printed as Unity's console does.</summary>
		static bool Call(MonoBehaviour script, string name, object argument)
		{
			MethodInfo method = Find(script.GetType(), name);
			if (method == null)
			{
				return false;
			}
			try
			{
				method.Invoke(script, method.GetParameters().Length == 1 ? new object[] { argument } : null);
			}
			catch (TargetInvocationException e)
			{
				errors++;
				Print(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace);
			}
			return true;
		}

		/// <summary>Host side: a message to one object, as a UI button or an animation event sends it.</summary>
		public static void Send(GameObject target, string method)
		{
			target.SendMessage(method);
		}

		internal static void Send(List<GameObject> targets, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in targets)
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour script = c as MonoBehaviour;
					if (script != null && script.enabled && !script.destroyed && Call(script, name, value))
					{
						received = true;
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Print("SendMessage " + name + " has no receiver!");
			}
		}

		internal static void Invoke(MonoBehaviour target, string method, float delay)
		{
			invokes.Add(new Invocation { target = target, method = method, due = Time.time + delay, order = invokeOrder++ });
		}

		static void RunInvokes()
		{
			var due = invokes.FindAll(i => i.due <= Time.time + 1e-6);
			due.Sort((a, b) => a.due != b.due ? a.due.CompareTo(b.due) : a.order.CompareTo(b.order));
			foreach (Invocation invocation in due)
			{
				invokes.Remove(invocation);
				if (!invocation.target.destroyed)
				{
					Call(invocation.target, invocation.method, null);
				}
			}
		}

		internal static void Destroy(Object obj, float delay)
		{
			if (obj)
			{
				destroys.Add(new KeyValuePair<Object, double>(obj, Time.time + delay));
			}
		}

		static void RunDestroys()
		{
			foreach (var pair in destroys.ToArray())
			{
				if (pair.Value <= Time.time + 1e-6)
				{
					destroys.Remove(pair);
					DestroyNow(pair.Key);
				}
			}
		}

		/// <summary>
		/// Destroying here calls no OnDisable or OnDestroy, unlike Unity, which calls both on the
		/// destroyed scripts.
		/// </summary>
		static void DestroyNow(Object obj)
		{
			Component component = obj as Component;
			if (component != null)
			{
				component.gameObject.components.Remove(component);
				component.destroyed = true;
				return;
			}
			GameObject go = (GameObject)obj;
			go.transform.SetParentLocal(null);
			MarkDestroyed(go);
			objects.RemoveAll(o => o.destroyed);
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components)
			{
				c.destroyed = true;
			}
			foreach (Transform child in go.transform.children)
			{
				MarkDestroyed(child.gameObject);
			}
		}

		/// <summary>Moves the bodies, then tells the scripts of boxes that begin or go on overlapping.</summary>
		static void StepPhysics()
		{
			var colliders = new List<BoxCollider>();
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy)
				{
					continue;
				}
				Rigidbody body = go.GetComponent<Rigidbody>();
				if (body != null)
				{
					// Bodies only move by their velocity, with no gravity and no pushing apart,
					// unlike Unity's physics, which applies gravity and separates colliding
					// bodies.
					go.transform.position += body.velocity * Time.fixedDeltaTime;
				}
				BoxCollider box = go.GetComponent<BoxCollider>();
				if (box != null && box.enabled)
				{
					colliders.Add(box);
				}
			}
			var bodies = colliders.ConvertAll(c => Body(c));
			var overlapping = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					if ((bodies[i] == null && bodies[j] == null) || (bodies[i] != null && bodies[i] == bodies[j]) || !Overlap(colliders[i], colliders[j]))
					{
						continue;
					}
					var pair = ((Collider)colliders[i], (Collider)colliders[j]);
					overlapping.Add(pair);
					bool isNew = !contacts.Contains(pair);
					// Triggers here only hear OnTriggerEnter, unlike Unity, which also sends
					// OnTriggerStay and OnTriggerExit.
					if (colliders[i].isTrigger || colliders[j].isTrigger)
					{
						if (isNew)
						{
							// The trigger's side hears of it first.
							int first = colliders[i].isTrigger ? i : j;
							int second = first == i ? j : i;
							Tell(colliders[first], bodies[first], "OnTriggerEnter", colliders[second]);
							Tell(colliders[second], bodies[second], "OnTriggerEnter", colliders[first]);
						}
					}
					else
					{
						// No OnCollisionExit is sent when a pair stops overlapping, unlike Unity.
						string message = isNew ? "OnCollisionEnter" : "OnCollisionStay";
						Tell(colliders[i], bodies[i], message, Hit(colliders[i], bodies[i], colliders[j], bodies[j]));
						Tell(colliders[j], bodies[j], message, Hit(colliders[j], bodies[j], colliders[i], bodies[i]));
					}
				}
			}
			contacts = overlapping;
		}

		static Rigidbody Body(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.parent)
			{
				Rigidbody body = t.GetComponent<Rigidbody>();
				if (body != null)
				{
					return body;
				}
			}
			return null;
		}

		static Vector3 Center(BoxCollider c) { return c.transform.position + c.transform.rotation * c.center; }

		static bool Overlap(BoxCollider a, BoxCollider b)
		{
			Vector3 d = Center(a) - Center(b);
			Vector3 s = (a.size + b.size) / 2;
			// Boxes are compared as axis-aligned with their unscaled size, unlike Unity, where a
			// BoxCollider turns and scales with its transform.
			return Math.Abs(d.x) < s.x && Math.Abs(d.y) < s.y && Math.Abs(d.z) < s.z;
		}

		static Collision Hit(BoxCollider self, Rigidbody selfBody, BoxCollider other, Rigidbody otherBody)
		{
			Vector3 v = (otherBody != null ? otherBody.velocity : Vector3.zero) - (selfBody != null ? selfBody.velocity : Vector3.zero);
			return new Collision
			{
				gameObject = otherBody != null ? otherBody.gameObject : other.gameObject,
				relativeVelocity = v,
				contacts = new[] { new ContactPoint { point = (Center(self) + Center(other)) / 2 } }
			};
		}

		static void Tell(Collider c, Rigidbody body, string message, object argument)
		{
			var targets = new List<GameObject> { c.gameObject };
			if (body != null && body.gameObject != c.gameObject)
			{
				targets.Add(body.gameObject);
			}
			Send(targets, message, argument, SendMessageOptions.DontRequireReceiver);
		}
	}
}
