/*
 * Plays the splash chant clip on this object's AudioSource when Init is called. It keeps the
 * object across scene loads and adds an AudioListener if the scene has none.
 */
using UnityEngine;

public class SplashScreenBGSound : MonoBehaviour
{
    public AudioClip SFX_InitChantSound;

    AudioSource myAudioSource;

    public bool startInitOnce;

    public void Init()
    {
        DontDestroyOnLoad(this);

        myAudioSource = GetComponent<AudioSource>();

        // Once the flag is set, later calls play nothing.
        if (!startInitOnce && !myAudioSource.isPlaying)
        {
            startInitOnce = true;
            // Make sure there's an AudioListener
            AudioListener[] listeners = FindObjectsOfType<AudioListener>();
            if (listeners.Length == 0)
            {
                gameObject.AddComponent<AudioListener>();
            }

            myAudioSource.clip = SFX_InitChantSound;
            myAudioSource.Play();
        }
    }
}
