/*
 * Runs the main menu and copies player choices into the shared PlayerSettings asset. In the
 * MainMenu scene it opens on the menu section and wires Play to show mic setup. Each frame it
 * copies the slider and toggle into the asset, and Play Game raises turnOffMic and loads the intro
 * animatic. In other scenes it writes the values sent by PlayerController's settings event
 * instead.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public PlayerSettings playerSettings;

    [Header("Pre Game Setup")]
    public Slider adjustMultiplierSlider;
    public Button playButton;
    public Button playGameButton;
    public Toggle usingMicToggle;

    public GameObject mainMenuSection;
    public GameObject micSetupSection;

    /// <summary>
    /// Raised with ?. just before the menu is left, so having no subscribers is fine.
    /// </summary>
    public static System.Action turnOffMic;

    private void OnEnable()
    {
        // Subscribing on enable and removing on disable keeps the static event from calling a
        // disabled or destroyed manager.
        PlayerController.playerSettingsUpdated += UpdatePlayerSettings;
    }

    private void OnDisable()
    {
        PlayerController.playerSettingsUpdated -= UpdatePlayerSettings;
    }

    void Start()
    {
        if(SceneManager.GetSceneByName("MainMenu").isLoaded)
        {
            mainMenuSection.SetActive(true);
            micSetupSection.SetActive(false);

            playButton.onClick.AddListener(MoveToMicSection);
            playGameButton.onClick.AddListener(StartGame);
        }
    }

    private void Update()
    {
        if (SceneManager.GetSceneByName("MainMenu").isLoaded)
        {
            // Overwritten every frame, so pause-menu values only persist outside the MainMenu
            // scene.
            playerSettings.loudnessSens = adjustMultiplierSlider.value;
            playerSettings.usingMic = usingMicToggle.isOn;
        }     
    }

    void UpdatePlayerSettings(float sliderValue, bool usingMic)
    {
        playerSettings.loudnessSens = sliderValue;
        playerSettings.usingMic = usingMic;
        Debug.Log("settings adjusted in pause menu");
        Debug.Log("Slider value: " + sliderValue);
        Debug.Log("Using mic? " + usingMic);
    }

    public void MoveToMicSection()
    {
        mainMenuSection.SetActive(false);
        micSetupSection.SetActive(true);
    }

    public void StartGame()
    {
        turnOffMic?.Invoke();
        SceneManager.LoadScene("IntroAnimatic");
    }    
}
