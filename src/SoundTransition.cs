using UnityEngine;

/// <summary>
/// Plays a clip on an object that survives scene loads and destroys itself once the clip stops.
/// </summary>
public class SoundTransition : MonoBehaviour
{
    public AudioClip sound;
    AudioSource soundSource;
    bool isInit;

    // Awake runs before setSound and playSound can be called, so it never replaces their source
    void Awake()
    {
        isInit = false;
        if (sound != null)
        {
            soundSource = gameObject.AddComponent<AudioSource>();
            soundSource.clip = sound;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (sound == null)
        {
            return;
        }

        // isInit keeps the object alive before playSound, when isPlaying is also false.
        if (isInit && !soundSource.isPlaying)
        {
            Destroy(gameObject);
        }
    }

    public void setSound(AudioClip sound)
    {
        // Adds a new AudioSource on every call. playOnAwake is off so nothing sounds until
        // playSound.
        soundSource = gameObject.AddComponent<AudioSource>();
        soundSource.playOnAwake = false;
        soundSource.clip = sound;

        this.sound = sound;
    }

    public void playSound()
    {
        if (sound != null)
        {
            soundSource.Play();
            isInit = true;
            DontDestroyOnLoad(gameObject);
        }
    }
}
