/*
 * Records the first listed microphone into a looping clip and measures loudness as the mean
 * absolute sample value just behind the record head. Start begins recording once. Callers then
 * poll GetLoudnessFromMicrophone, which reads the device's current position and averages the
 * preceding window.
 */
using UnityEngine;
using UnityEngine.UI;

public class MicDetection : MonoBehaviour
{
    public int sampleWindow = 64;
    public AudioClip microphoneClip;

    // Start is called before the first frame update
    void Start()
    {
        MicrophoneToAudioClip();
    }

    // Update is called once per frame
    void Update()
    {
           
    }

    public void MicrophoneToAudioClip()
    {
        // With no device, microphoneClip stays null and loudness reads return 0.
        if(Microphone.devices.Length == 0)
        {
            Debug.Log("no microphone");
            return;
        }
        string microphoneName = Microphone.devices[0];

        // The clip loops every 20 seconds at the output sample rate, so the record position wraps
        // back to zero.
        microphoneClip = Microphone.Start(microphoneName, true, 20, AudioSettings.outputSampleRate);
    }
    public float GetLoudnessFromMicrophone()
    {
        if (Microphone.devices.Length == 0)
        {
            return 0;
        }
        return GetLoudnessFromAudio(Microphone.GetPosition(Microphone.devices[0]), microphoneClip);
    }

    public float GetLoudnessFromAudio(int clipPosition, AudioClip clip)
    {
        float[] waveData = new float[sampleWindow];
        int startPosition = clipPosition - sampleWindow;
        
        // Right after a wrap, fewer than sampleWindow samples sit before the head, so the read is
        // skipped and 0 is returned.
        if (startPosition < 0)
        {
            return 0;
        }  
        
        clip.GetData(waveData, startPosition);

        float totalLoudness = 0;

        for (int i = 0; i < sampleWindow; i++)
        {
            totalLoudness += Mathf.Abs(waveData[i]);

        }
        // With the default window of 64, sample magnitudes that sum to 3.2 give 0.05.
        return totalLoudness / sampleWindow;
    }
}
