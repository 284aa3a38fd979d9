/*
 * Flies forward along its local z at 50 units per second. On touching a collider whose parent is
 * tagged Car, it spawns an explosion that carries three quarters of that car's velocity and lasts
 * 10 seconds, then removes its own particle system.
 */
using UnityEngine;

public class Missile : MonoBehaviour
{
	public GameObject explosionPrefab;
	public bool isHit = false;

	void Start()
	{

	}

	void Update()
	{
		transform.Translate(0, 0, Time.deltaTime * 50f);

		if (isHit && !GetComponent<AudioSource>().isPlaying)
		{
			Destroy(gameObject);
		}
	}

	public void OnTriggerEnter(Collider other)
	{
		if (!isHit && other.transform.parent.tag == "Car")
		{
			GameObject clone = Instantiate(explosionPrefab, transform.position, explosionPrefab.transform.rotation);
			clone.GetComponent<Explosion>().velocity = other.transform.parent.GetComponent<Rigidbody>().velocity * 0.75f;
			Destroy(clone, 10);
			Destroy(GetComponent<ParticleSystem>());
		}
	}
}
