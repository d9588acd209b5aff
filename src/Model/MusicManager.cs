/*
 * Keeps a single persistent music player built on an AudioSource, with the enabled state stored
 * under "music_model_config". It plays the inspector tracks or the default clip, with optional
 * linear fades run as coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Model
{
    public class MusicManager : MonoBehaviour
    {
        public static MusicManager instance = null;
        public AudioClip[] tracks;
        /// <summary>
        /// The clip assigned at Awake; totalTracks counts it as one extra track.
        /// </summary>
        private AudioClip defaultTrack;
        AudioSource sound;
        bool initStop = false;
        /// <summary>
        /// Volume to restore after a fade finishes, updated only by setVolume.
        /// </summary>
        float volume;

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
                DontDestroyOnLoad(gameObject);

                sound = gameObject.GetComponent<AudioSource>();
                if (sound == null)
                {
                    Debug.Log("Require a AudioSource component");
                }
                if (sound.clip != null)
                {
                    defaultTrack = sound.clip;
                }
                sound.loop = true;
                if (sound.playOnAwake)
                {
                    sound.Play();
                }
                volume = sound.volume;

                // Defaults to 1, so music is enabled until the player turns it off.
                sound.enabled = PlayerPrefs.GetInt("music_model_config", 1) == 1;
            }
            else if (instance != this)
            {
                Destroy(gameObject);
            }
        }

        #region native methods
        /// <summary>
        /// Does nothing while already playing; a zero duration plays at once, anything else fades
        /// in.
        /// </summary>
        public void Play(float fadeDuration = 0)
        {
            if (!sound.isPlaying)
                if (fadeDuration == 0)
                    sound.Play();
                else
                    StartCoroutine(fadePlay(fadeDuration));
        }

        public void Stop(float fadeDuration = 0)
        {
            if (sound.isPlaying)
                if (fadeDuration == 0)
                    sound.Stop();
                else
                    StartCoroutine(fadeStop(fadeDuration));
        }

        /// <summary>
        /// Volume drops linearly, initVolume times (1 - t/d). Example: d=2 and initVolume 0.8 give
        /// 0.6 at t=0.5. The stored volume is restored after stopping so the next Play is not
        /// silent.
        /// </summary>
        protected virtual IEnumerator fadeStop(float fadeDuration)
        {
            float time = 0;
            float initVolume = sound.volume;
            while (fadeDuration > time)
            {
                time += Time.deltaTime;
                sound.volume = initVolume - (time / fadeDuration) * initVolume;
                yield return 0;
            }
            sound.Stop();
            sound.volume = volume;
        }

        /// <summary>
        /// Ramps from 0 up to the current volume, then snaps to the stored volume.
        /// </summary>
        protected virtual IEnumerator fadePlay(float fadeDuration)
        {
            float time = 0;
            float endVolume = sound.volume;
            sound.Play();
            while (fadeDuration > time)
            {
                time += Time.deltaTime;
                sound.volume = (time / fadeDuration) * endVolume;
                yield return 0;
            }
            sound.volume = volume;
        }

        #endregion
        
        public void setVolume(float volume)
        {
            sound.volume = volume;
            this.volume = volume;
        }

        public void playDefaultTrack(float fadeDuration = 0)
        {
            sound.clip = defaultTrack;
            Play(fadeDuration);
        }

        /// <summary>
        /// Indices at or past the end fall back to the default track. Example: 3 tracks gives
        /// totalTracks 4, and index 3 plays the default.
        /// </summary>
        public void playTrack(int index, float fadeDuration = 0)
        {
            if (index < tracks.Length)
            {
                sound.clip = tracks[index];
                Play(fadeDuration);
            }
            else
                playDefaultTrack(fadeDuration);
        }

        public int totalTracks()
        {
            return tracks.Length + 1;
        }

        #region also native methods
        public void mute(bool active = true)
        {
            sound.mute = active;
        }

        /// <summary>
        /// Persists the choice; enabling also starts playback.
        /// </summary>
        public void enabled(bool isEnabled)
        {
            PlayerPrefs.SetInt("music_model_config", isEnabled ? 1 : 0);
            sound.enabled = isEnabled;
            if (isEnabled)
                sound.Play();
        }
        
        public bool isEnabled()
        {
            return sound.enabled;
        }
        #endregion
    }
}
