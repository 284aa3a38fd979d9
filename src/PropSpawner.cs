/*
 * Places random props at its children's positions, one position per frame. Each position gets a
 * prop with probability density, parented to the spawner, and after the last position Update does
 * nothing.
 */
using UnityEngine;

public class PropSpawner : MonoBehaviour
{

	public GameObject[] propPrefabs;

	public float density;

	public bool randomRotation;

	int positionIndex;

	Vector3[] positions;

	void Start ()
	{

		positions = new Vector3[transform.childCount];

		for (int i = 0; i < transform.childCount; i++)
		{

			positions [i] = transform.GetChild (i).position;
		}
	}

	void Update ()
	{

		if (positionIndex >= positions.Length)
		{
			return;
		}

		if (Random.value < density)
		{

			// Random rotation picks one of four quarter turns about y.
			Quaternion rotation = randomRotation ? Quaternion.Euler (0, 90 * Random.Range (0, 4), 0) : Quaternion.identity;

			GameObject propPrefab = propPrefabs [Random.Range (0, propPrefabs.Length)];

			GameObject prop = Instantiate (propPrefab, positions [positionIndex], rotation);

			prop.transform.parent = transform;
		}

		positionIndex++;
	}
}
