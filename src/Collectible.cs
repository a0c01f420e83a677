using UnityEngine;

public class Collectible : MonoBehaviour
{
    public float rotationsPerMinute = 10f;
    public GameObject item;

    // Start is called before the first frame update
    void Start()
    {
        item.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        // Six degrees per second equals one rotation per minute, so 10 rpm turns 60 degrees a
        // second.
        transform.Rotate(0.0f, 6.0f * rotationsPerMinute * Time.deltaTime, 0f);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            // Hides item, which can be a different object from this spinning one, so the trigger
            // itself stays active.
            item.SetActive(false);
        }
    }
}
