/*
 * Shows the end screen when a Player-tagged collider enters the nest trigger. It also wires the
 * quit button to close the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class NestTrigger : MonoBehaviour
{
    public GameObject endScreen;
    public Button quitButton;

    void Start()
    {
        quitButton.onClick.AddListener(EndGame);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            endScreen.SetActive(true);
        }
    }

    public void EndGame()
    {
        Application.Quit();
    }
}
