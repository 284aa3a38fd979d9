// Stand-in for the Unity engine (UnityEngine): the built-in components that the scripts use.
// Audio, animation and rendering have no output; they keep what they are given.
using System.Collections.Generic;
using UnityHost;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;

		/// <summary>Host side: a silent clip of that many seconds.</summary>
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		float playingUntil = -1;

		public bool isPlaying { get { return Time.time < playingUntil; } }

		public void Play() { PlayOneShot(clip); }

		public void PlayOneShot(AudioClip sound)
		{
			if (sound != null)
			{
				Host.sounds.Add(sound.name);
				playingUntil = System.Math.Max(playingUntil, Time.time + sound.length);
			}
		}

		public void Pause() { playingUntil = -1; }
	}

	public class Animator : Behaviour
	{
		/// <summary>What the scripts set: bools, triggers and played states.</summary>
		public Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public List<string> triggers = new List<string>();

		public void SetTrigger(string name) { triggers.Add(name); }
		public void SetBool(string name, bool value) { bools[name] = value; }

		public bool GetBool(string name)
		{
			bool value;
			return bools.TryGetValue(name, out value) && value;
		}

		/// <summary>
		/// Only records the state name in the trigger list and ignores layer and normalizedTime,
		/// whereas Unity's Animator switches to that state on that layer at that time.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime) { triggers.Add(stateName); }
	}

	public class Animation : Behaviour
	{
		/// <summary>
		/// Plays nothing in this stub, unlike Unity, where it plays the default animation clip.
		/// </summary>
		public void Play() { }
	}

	public enum LightShadows { None, Hard, Soft }

	public class Light : Behaviour
	{
		public LightShadows shadows;
	}

	public class Material : Object
	{
		public Color color = Color.white;

		/// <summary>Host side: a blank material.</summary>
		public Material(string name) { this.name = name; }

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
		}
	}

	public class Renderer : Component
	{
		Material shared;
		bool isOwn;

		/// <summary>As Unity: the first read gives this renderer its own copy.</summary>
		public Material material
		{
			get
			{
				if (!isOwn && shared != null)
				{
					shared = new Material(shared);
					isOwn = true;
				}
				return shared;
			}
			set
			{
				shared = value;
				isOwn = false;
			}
		}
	}

	public class MeshFilter : Component { }

	public class ParticleSystem : Component { }

	public class Texture2D : Object { }

	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Host.objects)
				{
					if (!go.destroyed && go.activeInHierarchy && go.tag == "MainCamera" && go.GetComponent<Camera>() != null)
					{
						return go.GetComponent<Camera>();
					}
				}
				return null;
			}
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public GameObject gameObject;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
	}
}
