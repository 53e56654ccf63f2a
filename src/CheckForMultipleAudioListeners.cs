using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps one audio listener active by disabling ControlledListener whenever any other enabled
/// listener exists.
/// </summary>
public class CheckForMultipleAudioListeners : MonoBehaviour
{
    public AudioListener ControlledListener;

    void Update()
    {
        // Check if there is another listener enabled
        List<AudioListener> listeners = new List<AudioListener>(FindObjectsOfType<AudioListener>());
        bool foundAnotherListener = false;
        foreach (AudioListener listener in listeners)
        {
            if (listener != ControlledListener && listener.enabled)
            {
                foundAnotherListener = true;
            }
        }

        // Only enable this listener if it is the only listener in the scene
        ControlledListener.enabled = !foundAnotherListener;
    }
}
