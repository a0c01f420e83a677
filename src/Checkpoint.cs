/*
 * Moves the playerSpawn object to this checkpoint's position whenever a Player-tagged collider
 * enters its trigger. Staying inside the trigger does nothing.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    public GameObject playerSpawn;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            playerSpawn.transform.position = gameObject.transform.position;
        }
    }
    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {

        }
    }
}
