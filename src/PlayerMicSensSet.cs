/*
 * Previews microphone input each frame. It scales the current loudness by the threshold slider's
 * value, zeroes results under threshold, and shows the outcome on the visual slider.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerMicSensSet : MonoBehaviour
{
    public float loudnessSensitivity = 100f;
    public AudioSource source;

    public MicDetection detector;
    public Slider micSensitiviyVisual;
    public Slider thresholdSlider;
    public float threshold;
    bool micOn = true;

    void Update()
    {
        loudnessSensitivity = thresholdSlider.value;

        float loudness = detector.GetLoudnessFromMicrophone() * loudnessSensitivity;
        if (loudness < threshold)
        {

            loudness = 0f;
        }
        micSensitiviyVisual.value = loudness;       
    }
}
