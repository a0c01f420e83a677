// The host's part of the engine: builds each scene's objects with the scripts from src/, sets their
// fields as the inspector would, loads MainMenu and runs frames from the lines typed on stdin.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Shared across scenes: each Main call replaces it, and the GameManager built by MainMenu and
    /// the one built by Level both get this same object, so menu and pause-menu choices carry into
    /// later scenes and the tests can read them.
    /// </summary>
    public static PlayerSettings settings;
    /// <summary>
    /// Name lookup for typed commands, holding only the scene now built: Scene clears it before
    /// each builder runs, and a later Make with the same name replaces the earlier entry.
    /// </summary>
    static readonly Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();

    public static void Main(string[] args)
    {
        // Makes float.Parse of typed numbers and the printed vectors use a dot as the decimal
        // mark, whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        settings = new PlayerSettings();
        Scene("MainMenu", MainMenu);
        Scene("IntroAnimatic", IntroAnimatic);
        Scene("Level_1_Weldenix", Level);
        // The optional first argument is the WAV file the microphone hears; without it the
        // microphone has no device.
        Engine.Start("MainMenu", args.Length > 0 ? args[0] : null);
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            var word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Reads word i as a number, or gives one frame's length, 0.02, when the word is
            // missing, so "wait" alone runs one frame and "key Space" holds the key for one frame.
            float Number(int i) => word.Length > i ? float.Parse(word[i]) : Engine.step;
            var target = word.Length > 1 ? objects.GetValueOrDefault(word[1]) : null;
            // An object under an inactive parent is not reached either, so the controls of a
            // hidden menu stay out of reach until the menu is shown.
            bool reached = target != null && target.activeInHierarchy;
            var slider = target?.GetComponent<Slider>();
            var toggle = target?.GetComponent<Toggle>();
            var button = target?.GetComponent<Button>();
            var body = target?.GetComponent<Rigidbody>();
            try
            {
                switch (word[0])
                {
                    // The click runs as the input of one frame, after Start and before Update,
                    // where a UI event would fall.
                    case "click" when reached && button != null:
                        Engine.Frame(button.onClick.Invoke);
                        break;
                    case "set" when reached && slider != null:
                        // The value is parsed before the frame, so a bad number throws here and is
                        // reported as unknown without running a frame.
                        float value = float.Parse(word[2]);
                        Engine.Frame(() => slider.value = value);
                        break;
                    case "set" when reached && toggle != null:
                        bool isOn = bool.Parse(word[2]);
                        Engine.Frame(() => toggle.isOn = isOn);
                        break;
                    // Reached when the name is unknown, the object or a parent is inactive, or it
                    // lacks the control the verb needs, e.g. "set Play 3" on a button.
                    case "click":
                    case "set":
                        Console.WriteLine(line + ": nothing there to reach");
                        break;
                    case "key":
                        // Holds the key for the given seconds, then runs one more frame with it
                        // released so scripts see GetKeyUp; an unknown key name makes Enum.Parse
                        // throw, which is reported as unknown.
                        var key = Enum.Parse<KeyCode>(word[1]);
                        Input.held.Add(key);
                        Frames(Number(2));
                        Input.held.Remove(key);
                        Frames(Engine.step);
                        break;
                    case "axis":
                        // The axis keeps its value for the given seconds and is then set back to
                        // 0, e.g. "axis Vertical 1 0.5" holds it at 1 for 25 frames.
                        Input.axes[word[1]] = Number(2);
                        Frames(Number(3));
                        Input.axes[word[1]] = 0;
                        break;
                    case "wait":
                        Frames(Number(1));
                        break;
                    // A show with an unknown name falls through to default and is reported as
                    // unknown; an inactive object is still shown, with active=False.
                    case "show" when target != null:
                        // Prints at most one extra value, slider first, then toggle, then
                        // velocity; the tests read the number after "value=".
                        Console.WriteLine($"{target.name} active={reached} position={target.transform.position} forward={target.transform.forward}"
                            + (slider != null ? $" value={slider.value}" : toggle != null ? $" value={toggle.isOn}" : body != null ? $" velocity={body.velocity}" : ""));
                        break;
                    default:
                        throw new FormatException();
                }
            }
            catch (SystemException)
            {
                // An empty line (word[0] out of range), a missing word, a bad number and an
                // unknown verb all end here alike.
                Console.WriteLine("unknown: " + line);
            }
        }
        if (Engine.quit)
        {
            Console.WriteLine("quit");
        }
        // Sends OnDisable to the last scene's behaviours and clears the engine's objects, waits
        // and contacts before Main returns.
        Engine.Stop();
    }

    static void Frames(float seconds)
    {
        // Rounds, not truncates, so a quotient landing just off a whole number, like 0.1 / 0.02,
        // gives the nearest count; 6.1 seconds gives 305 frames.
        for (int i = (int)Math.Round(seconds / Engine.step); i > 0 && !Engine.quit; i--)
        {
            Engine.Frame();
        }
    }

    static void Scene(string name, Action build)
    {
        // Only registers the builder; the engine runs it when it starts or loads that scene,
        // clearing the lookup first and printing the "scene" line the tests look for.
        Engine.scenes[name] = () =>
        {
            objects.Clear();
            Console.WriteLine("scene " + name);
            build();
        };
    }

    static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        // The constructor also enters the object into the engine's list, so it takes part in
        // frames and physics.
        var go = new GameObject(name);
        go.transform.parent = parent?.transform;
        go.SetActive(active);
        objects[name] = go;
        return go;
    }

    static T Add<T>(string name, GameObject parent = null) where T : Component, new() => Make(name, parent).AddComponent<T>();

    /// <summary>
    /// A trigger sphere of radius 2 at (0, y, z); the player's collider keeps the default radius
    /// 0.5, so the two touch when their centres are within 2.5 units.
    /// </summary>
    static T Trigger<T>(string name, float y, float z) where T : Component, new()
    {
        var go = Make(name);
        go.transform.position = new Vector3(0, y, z);
        var collider = go.AddComponent<Collider>();
        collider.isTrigger = true;
        collider.radius = 2;
        return go.AddComponent<T>();
    }

    static void MainMenu()
    {
        var manager = Add<GameManager>("GameManager");
        var detector = Add<MicDetection>("Microphone");
        var mainMenu = Make("MainMenu");
        // Starts hidden, so Sensitivity, UsingMic and PlayGame are unreachable until Play shows
        // it.
        var micSetup = Make("MicSetup", null, false);
        manager.playerSettings = settings;
        manager.mainMenuSection = mainMenu;
        manager.micSetupSection = micSetup;
        manager.playButton = Add<Button>("Play", mainMenu);
        manager.adjustMultiplierSlider = Add<Slider>("Sensitivity", micSetup);
        manager.adjustMultiplierSlider.value = 100;
        manager.usingMicToggle = Add<Toggle>("UsingMic", micSetup);
        manager.playGameButton = Add<Button>("PlayGame", micSetup);
        // Put on the hidden MicSetup object itself, so its Start first runs in the frame after
        // MicSetup becomes active.
        var sensSet = micSetup.AddComponent<PlayerMicSensSet>();
        sensSet.detector = detector;
        sensSet.micSensitiviyVisual = Add<Slider>("MicLevel", micSetup);
        // The meter's threshold slider is the same Sensitivity slider the manager reads, so one
        // "set Sensitivity" reaches both.
        sensSet.thresholdSlider = manager.adjustMultiplierSlider;
        sensSet.threshold = 0.1f;
    }

    static void IntroAnimatic()
    {
        var animatic = Add<AnimaticController>("Animatic");
        animatic.animatic = new[] { "Picture1", "Picture2", "Picture3" }.Select(n => Make(n, null, false).AddComponent<Image>()).ToArray();
    }

    static void Level()
    {
        var manager = Add<GameManager>("GameManager");
        manager.playerSettings = settings;
        var player = Make("Player");
        player.tag = "Player";
        player.AddComponent<Rigidbody>();
        player.AddComponent<Collider>();
        var controller = player.AddComponent<PlayerController>();
        controller.manager = manager;
        // Both controller fields point at one MicDetection, on its own Microphone object.
        controller.detector = controller.micDetector = Add<MicDetection>("Microphone");
        controller.playerGO = player;
        controller.cameraFollowTarget = Make("CameraTarget");
        controller.boostSlider = Add<Slider>("Boost");
        var pauseMenu = Make("PauseMenu", null, false);
        controller.pauseMenuGO = pauseMenu;
        controller.adjustMultiplierSlider = Add<Slider>("PauseSensitivity", pauseMenu);
        controller.adjustMultiplierSlider.value = 100;
        controller.usingMic = Add<Toggle>("PauseUsingMic", pauseMenu);
        controller.resumeButton = Add<Button>("Resume", pauseMenu);
        controller.savePreferencesButton = Add<Button>("SavePreferences", pauseMenu);
        controller.mainMenu = Add<Button>("BackToMenu", pauseMenu);
        controller.exitGame = Add<Button>("ExitGame", pauseMenu);
        controller.hasBeenSaveText = Add<TextMeshProUGUI>("Saved", pauseMenu);

        // One full-charge launch straight ahead (+z) passes through each trigger in turn; the later
        // ones stand higher, where the lift from BouncePad and Water carries the player.
        Trigger<Bounce>("BouncePad", 0, 10);
        Trigger<Water>("Water", 0, 20);
        Trigger<Checkpoint>("Checkpoint", 2, 30).playerSpawn = Make("PlayerSpawn");
        var collectible = Trigger<Collectible>("Collectible", 3, 40);
        // The feather is a child of the collectible, so its shown active state also depends on the
        // collectible's.
        collectible.item = Make("Feather", collectible.gameObject);
        var nest = Trigger<NestTrigger>("Nest", 4, 50);
        // Starts hidden, keeping its Quit button out of reach until the end screen is shown.
        nest.endScreen = Make("EndScreen", null, false);
        nest.quitButton = Add<Button>("Quit", nest.endScreen);
    }
}
