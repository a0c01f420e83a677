/*
 * Pushes a Player-tagged body upward along this object's up axis when it enters the trigger and on
 * every physics step while inside. Leaving the trigger does nothing.
 */
using UnityEngine;

public class Water : MonoBehaviour
{
    public float buoyancy = 20f;
    public Rigidbody rigidB;


    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            // Caches the body so the stay handler can keep pushing it each step.
            rigidB = other.gameObject.GetComponent<Rigidbody>();
            rigidB.AddForce(transform.up * buoyancy);
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            rigidB.AddForce(transform.up * buoyancy);
        }
    }

   
    private void OnTriggerExit(Collider other)
    {
        
    }
}
