/*
 * Removes its own GameObject when its parameterless Destroy method is called.
 */
using UnityEngine;

public class Logo : MonoBehaviour
{
	void Destroy()
	{
		Destroy(gameObject);
	}
}
