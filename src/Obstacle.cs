/*
 * Road obstacle that the spawner queries through IRoadEntity. On Start it faces +z or -z by the
 * sign of its x and jitters up to 0.25 units sideways. It unregisters and destroys itself once 25
 * units behind the player. The getters return the inspector values unchanged.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour, IRoadEntity
{
    public float length;
    public int lane;
    public float speed;

    Transform myTransform;
    Transform playerTransform;

    void Start()
    {
        myTransform = transform;
        playerTransform = Player.GetInstance().transform;
        myTransform.LookAt(transform.position + Vector3.forward * Mathf.Sign(transform.position.x));
        myTransform.Translate(Random.Range(-0.25f, 0.25f), 0, 0);
    }

    void Update()
    {
        if (myTransform.position.z < playerTransform.position.z - 25)
        {
            TelvenoCarSpawner.GetInstance().UnregisterRoadEntity(this);            
            Destroy(gameObject, 0);
        }    
    }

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
}
