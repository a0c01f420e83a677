// Stand-in for the Unity engine's UI, TextMeshPro and scene manager: the controls hold their values,
// a button calls its listeners, and scenes are built by the host at the end of a frame.
using System;

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        public float value;
    }

    public class Toggle : Component
    {
        public bool isOn;
    }

    public class Image : Component
    {
    }

    public class Button : Component
    {
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            Action listeners;

            public void AddListener(Action call) => listeners += call;
            public void Invoke() => listeners?.Invoke();
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public bool isLoaded;
    }

    public static class SceneManager
    {
        public static Scene GetSceneByName(string name) => new Scene { isLoaded = name == Engine.current };
        public static void LoadScene(string sceneName) => Engine.pending = sceneName;
    }
}
