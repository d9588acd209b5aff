using UnityEngine;

/// <summary>
/// Base of the minigames that Game selects: each one opens and closes itself and its panel.
/// </summary>
public abstract class MinigameBaseController : MonoBehaviour
{
    public GameObject minigamePanel;
    public AudioSource audioSource;

    public abstract void Init();

    public abstract void Exit();

    public abstract void Restart();

    public float playAudioClip(AudioClip audioClip)
    {
        audioSource.clip = audioClip;
        audioSource.Play();

        return audioSource.clip.length;
    }
}
