/*
 * Steers the player's rigidbody with the vertical and horizontal axes and launches it forward with
 * a stored charge. The charge is built from microphone loudness or by holding Space. Each frame
 * Update reads sensitivity and the mic choice from the manager's PlayerSettings, rotates, checks
 * launch input, then runs one charge path. A launch pushes the body along its forward axis by the
 * charge and resets the charge to zero. The pause menu's save button raises playerSettingsUpdated
 * so the manager can store the values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
             

public class PlayerController : MonoBehaviour
{
    public GameManager manager;

    public MicDetection micDetector;

    public GameObject playerGO, cameraFollowTarget;
    Transform playerTransform, cameraFollowTransform;
    Rigidbody playerRigid;
    public AudioSource source;

    public MicDetection detector;

    /// <summary>
    /// Degrees per frame per unit of axis input, so turning speed follows frame rate.
    /// </summary>
    float playerRotationSpeed = 2f;

    public float loudnessSensitivity = 100f;
    public float threshold = 0.1f;
    public float playerBoostMultiplier = 0.5f;
    public float playerSpaceKeyBoostMultiplier = 50f;
    /// <summary>
    /// Stored charge, clamped to 0–2000 while charging and reset to 0 by each launch.
    /// </summary>
    float playerBoost = 1f;

    bool playerCanBoost;
    bool pauseMenuActive;

    [Header("Charge Mechanism Stuff")]
    public Slider boostSlider;

    [Header("Pause Menu")]
    public Slider adjustMultiplierSlider;
    public Toggle usingMic;
    public GameObject pauseMenuGO;
    public Button resumeButton, savePreferencesButton, mainMenu, exitGame;
    public TextMeshProUGUI hasBeenSaveText;

    /// <summary>
    /// Carries the pause menu's slider value and mic toggle state, which GameManager writes into
    /// PlayerSettings.
    /// </summary>
    public delegate void SaveSettings(float loudnessAmp, bool usingMic);
    public static event SaveSettings playerSettingsUpdated;


    //start and update
    void Start()
    {
        playerTransform = playerGO.GetComponent<Transform>();
        cameraFollowTransform = playerGO.GetComponent<Transform>();
        playerRigid = playerGO.GetComponent<Rigidbody>();

        playerCanBoost = true;

        pauseMenuGO.SetActive(false);
        pauseMenuActive = false;

        hasBeenSaveText.gameObject.SetActive(false);

        resumeButton.onClick.AddListener(ResumeGame);
        savePreferencesButton.onClick.AddListener(SavePreferences);
        mainMenu.onClick.AddListener(ReturnToMenu);
        exitGame.onClick.AddListener(QuitToDesktop);

        hasBeenSaveText.gameObject.SetActive(false);
    }

    void Update()
    {
        // Read every frame, so a saved sensitivity applies on the next frame.
        loudnessSensitivity = manager.playerSettings.loudnessSens;   

        playerTransform.Rotate((Input.GetAxis("Vertical") * playerRotationSpeed), (Input.GetAxis("Horizontal") * playerRotationSpeed), 0);
        
        // A left click launches only while some charge is stored. The charge starts at 1, and
        // after a launch it stays at 0 until charged again.
        if (playerBoost > 0)
        {
            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                playerCanBoost = false;
                StartCoroutine(BoostPlayerChargeShotWTimer());
            }                  
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape only opens the menu, and the resume button's handler hides it again.
            pauseMenuGO.SetActive(true);
        }

        // Exactly one charge path runs per frame, chosen by the saved mic setting.
        if (manager.playerSettings.usingMic == true)
        {
            PlayerUsingMicControls();
        }
        else
        {
            PlayerUsingSpace();
        }       
    }

    void SavePreferences()
    {
        playerSettingsUpdated?.Invoke(adjustMultiplierSlider.value, usingMic.isOn);
        StartCoroutine(TextTimer());        
    }

    private IEnumerator TextTimer()
    {
        hasBeenSaveText.gameObject.SetActive(true);
        yield return new WaitForSeconds(2f);
        hasBeenSaveText.gameObject.SetActive(false);
    }
    void ResumeGame()
    {
        pauseMenuGO.SetActive(false);
    }

    void ReturnToMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }

    void QuitToDesktop()
    {
        Application.Quit();
        Debug.Log("quit game");
    }

    public void HandlePauseMenu(bool pauseMenuActive)
    {
        if (pauseMenuActive)
        {
            pauseMenuGO.SetActive(false);
        }
        else
        {
            pauseMenuGO.SetActive(true);
        }
    }

    public void PlayerUsingSpace()
    {
        // Holding Space adds a fixed amount each frame: at 50 per frame from zero, the 2000 cap is
        // reached after 40 frames, so charge speed follows frame rate.
        if (Input.GetKey(KeyCode.Space))
        {
            playerBoost += playerSpaceKeyBoostMultiplier;
            Debug.Log(playerBoost);
            playerBoost = Mathf.Clamp(playerBoost, 0f, 2000f);
            boostSlider.value = playerBoost;
        }

        // Releasing Space always launches, even with zero charge, which gives a zero force.
        if (Input.GetKeyUp(KeyCode.Space))
        {
            Debug.Log("launched via space");
            playerCanBoost = false;
            StartCoroutine(BoostPlayerChargeShotWTimer());
        }
    }

    public void PlayerUsingMicControls()
    {
        // A mean sample magnitude of 0.002 times sensitivity 100 gives 0.2. That is above the 0.1
        // threshold, so charging runs.
        float loudness = detector.GetLoudnessFromMicrophone() * loudnessSensitivity;
        if (loudness < threshold)
        {
            loudness = 0f;
        }

        // Charging also needs playerCanBoost. A loudness exactly equal to the threshold is neither
        // zeroed nor charged.
        if (loudness > threshold && playerCanBoost == true)
        {
            BuildChargeShot();
        }
    }

    /// <summary>
    /// Pushes forward by the given amount, clears playerCanBoost after 3 seconds, and sets it again
    /// after 3 more.
    /// </summary>
    private IEnumerator BoostPlayer(float loudness)
    {
        playerRigid.AddForce(playerTransform.forward * loudness);
        yield return new WaitForSeconds(3f);
        playerCanBoost = false;
        Debug.Log("player can no longer jump");

        yield return new WaitForSeconds(3f);
        playerCanBoost = true;
        Debug.Log("player can jump again");
    }

    public void BuildChargeShot()
    {
        // Samples the microphone again rather than reusing the caller's value, then adds it
        // scaled: loudness 0.2 at multiplier 0.5 adds 0.1 per frame.
        float loudness = detector.GetLoudnessFromMicrophone() * loudnessSensitivity;

        playerBoost += loudness * playerBoostMultiplier;
        playerBoost = Mathf.Clamp(playerBoost, 0f, 2000f);
        boostSlider.value = playerBoost;
    }

    private IEnumerator BoostPlayerChargeShotWTimer()
    {

        // The force uses the charge before the reset below. StartCoroutine runs this part at once,
        // so the caller's playerCanBoost = false is undone in the same frame.
        playerRigid.AddForce(playerTransform.forward * playerBoost);

        playerCanBoost = true;
        playerBoost = 0;
        boostSlider.value = playerBoost;

        yield return new WaitForSeconds(1f);
    }
}
