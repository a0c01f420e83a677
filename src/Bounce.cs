/*
 * Pushes a Player-tagged body along this object's up axis when it enters the trigger, and again on
 * every physics step while it stays inside.
 */
using UnityEngine;

public class Bounce : MonoBehaviour
{
    public float bounce = 20f;
    public Rigidbody rigidB;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            // Caches the body so the stay handler can push it without another lookup.
            rigidB = other.gameObject.GetComponent<Rigidbody>();
            rigidB.AddForce(transform.up * bounce);
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            rigidB.AddForce(transform.up * bounce);
        }
    }
}
