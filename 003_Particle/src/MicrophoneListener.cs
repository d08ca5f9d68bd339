/*
 * Records from the default microphone into a looping one-second 44.1 kHz clip and plays it through
 * this object's AudioSource.
 */
using UnityEngine;

public class MicrophoneListener : MonoBehaviour
{

    private void Start()
    {
        foreach (string device in Microphone.devices)
        {
            Debug.Log("Name: " + device);
        }
        Debug.Log("ready?");
        AudioSource _audioSource = GetComponent<AudioSource>();

        _audioSource.clip = Microphone.Start(null, true, 1, 44100);

        _audioSource.loop = true;
        // Waits until recording has begun before playback starts.
        while (!(Microphone.GetPosition(null) > 0)) { }

        _audioSource.Play();

        Debug.Log("Go");
    }

    private void Update()
    {

    }
}
