using UnityEngine;

/// <summary>
/// One car, the player's or traffic: its identity and garage status, its size (measured by Init),
/// its lane and speed on the road, its sounds, lights and colour variants.
/// </summary>
public class Car : MonoBehaviour, IRoadEntity
{
	public string ID;
	public CarStatus status;
	public int price;

	public float length;
	public float height;

	public float speed;
	public int lane;

	public bool isCoinMagnet;
	public bool isPublicCar;

	public AudioSource defaultSource;
	public AudioSource sirenSource;
	public Animator[] sirenAnimators;
	public AudioClip hornClip;
	public AudioClip skidClip;
	public AudioClip crashClip;

	public CarEffects carEffects;
	public GameObject missilePrefab;

	public MeshFilter mainMeshFilter;
	public Material[] variants;
	public int variantIndex;

	public int GetLane()
	{
		return lane;
	}

	public float GetSpeed()
	{
		return speed;
	}

	public float GetLength()
	{
		return length;
	}

	public Vector3 GetPosition()
	{
		return transform.position;
	}

	public void SetVariantIndex(int index)
	{
		variantIndex = index;
		mainMeshFilter.GetComponent<Renderer>().material = variants[index];
	}

	public void ChangeColor()
	{
		SetVariantIndex((variantIndex + 1) % variants.Length);
	}

	/// <summary>
	/// A car with a missile fires it from just ahead of its nose; any other car sounds its horn.
	/// </summary>
	public void OnPlayerTap()
	{
		if (missilePrefab)
		{
			Instantiate(missilePrefab, transform.position + transform.forward * length, transform.rotation);
		}
		else
		{
			defaultSource.PlayOneShot(hornClip);
		}
	}

	public void OnCarSkidding()
	{
		defaultSource.PlayOneShot(skidClip);
	}

	public void OnPlayerCrashed()
	{
		defaultSource.PlayOneShot(crashClip);
	}

	/// <summary>
	/// Hit by a missile: the car stops where it is and shows burnt.
	/// </summary>
	public void Burn()
	{
		speed = 0;
		mainMeshFilter.GetComponent<Renderer>().material.color = Color.black;
	}
}
