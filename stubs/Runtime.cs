// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): time, input, screen,
// prefs, logging, resources, scene loading and the device calls, which print what a device
// would be told.
using System;
using System.Collections.Generic;
using UnityHost;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1;
		public static float time;
		public static float deltaTime;
		public static float fixedDeltaTime = 0.02f;
		public static float realtimeSinceStartup;
		public static int frameCount;

		internal static void Advance(float frame)
		{
			frameCount++;
			deltaTime = frame * timeScale;
			time += deltaTime;
			realtimeSinceStartup += frame;
		}

		internal static void Reset()
		{
			timeScale = 1;
			time = deltaTime = realtimeSinceStartup = 0;
			frameCount = 0;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None, Space, C, T, LeftArrow, RightArrow }

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	/// <summary>Set by the host for one frame.</summary>
	public static class Input
	{
		public static List<Touch> touches = new List<Touch>();
		public static List<KeyCode> keys = new List<KeyCode>();
		public static Vector3 mousePosition;

		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
		/// <summary>
		/// The mouse calls always return false here, whatever the button; Unity reports the real
		/// mouse state, so code reading the mouse never fires in this stub.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetMouseButton(int button) { return false; }

		internal static void Clear()
		{
			touches.Clear();
			keys.Clear();
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed at 1080 by 1920 in this stub, whereas Unity reports the size of
		/// the actual display or window.
		/// </summary>
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> values = new Dictionary<string, object>();

		public static int GetInt(string key, int defaultValue = 0)
		{
			object value;
			return values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
		}

		public static void SetInt(string key, int value) { values[key] = value; }

		public static string GetString(string key, string defaultValue = "")
		{
			object value;
			return values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
		}

		public static void SetString(string key, string value) { values[key] = value; }
	}

	public static class Debug
	{
		public static void Log(object message) { Host.Print(message + ""); }
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			Object asset;
			return Host.resources.TryGetValue(path, out asset) ? asset : null;
		}
	}

	public static class Application
	{
		/// <summary>
		/// Always false in this stub, so code that checks isEditor always takes its device branch.
		/// </summary>
		public static bool isEditor { get { return false; } }

		public static void LoadLevel(string name) { Host.LoadScene(name); }

		/// <summary>
		/// This stub only prints the URL; Unity hands it to the device to open.
		/// </summary>
		public static void OpenURL(string url) { Host.Print("OpenURL " + url); }

		/// <summary>
		/// This stub only prints the file name and ignores superSize; no image is taken or written.
		/// </summary>
		public static void CaptureScreenshot(string filename, int superSize) { Host.Print("CaptureScreenshot " + filename); }
	}

	public class WWW
	{
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
	}

	public class AndroidJavaObject
	{
		protected string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			if (!(this is AndroidJavaClass))
			{
				Host.Print("new " + className + "(" + string.Join(", ", args) + ")");
			}
		}

		public void Call(string method, params object[] args) { Print(method, args); }

		public T Call<T>(string method, params object[] args)
		{
			Print(method, args);
			return Result<T>(method);
		}

		public T CallStatic<T>(string method, params object[] args) { return Call<T>(method, args); }

		public T GetStatic<T>(string field) { return Result<T>(field); }

		void Print(string method, object[] args)
		{
			Host.Print(className + "." + method + "(" + string.Join(", ", args) + ")");
		}

		/// <summary>
		/// No Java code runs in this stub: a string result is the method or field name itself, an
		/// AndroidJavaObject result is a new AndroidJavaClass named after it, and any other type
		/// gives its default.
		/// </summary>
		static T Result<T>(string name)
		{
			if (typeof(T) == typeof(string))
			{
				return (T)(object)name;
			}
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaClass(name) : default(T);
		}

		public override string ToString() { return className; }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string name) { Host.LoadScene(name); }
	}
}
