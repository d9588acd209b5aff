/*
 * Loads the scene named in sceneName, either directly or once a FadeTransition copy reaches full
 * opacity, triggered by a Button click or by load(). Start wires the click, makes the fade copy
 * and builds the AudioSource, and load() uses both, so it must run after Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChangeScene : MonoBehaviour
{
	public string sceneName;

	public bool hasFadeTransition;

	public bool runOnClick = true;

	public FadeTransition fade;

	public UnityEvent beforeChange;

	public AudioClip sound;

	AudioSource audio;

	Button button;

	void Start()
	{
		button = GetComponent<Button> ();

		if (!button && runOnClick) {
			gameObject.AddComponent<Button> ();
			button = GetComponent<Button> ();
		}

		if (hasFadeTransition) {
			if (fade) {
				fade = fade.GetComponent<FadeTransition> ();
			}

			if (!fade) {
				Debug.LogError ("Add FadeTransition obj, or unselect hasFadeTransition");
			} else {

				// The inspector reference is replaced by a fresh copy. LoadScene becomes the
				// copy's full-opacity callback, so BeginFade on the copy drives the scene change.
				fade = Instantiate (fade, fade.transform.position, Quaternion.identity);

				fade.onFadeOut (LoadScene);

				if (runOnClick) {
					button.onClick.AddListener (() => {
						fade.BeginFade ();

						if (sound != null) {

							audio.Play ();
						}
					});
				}
			}

		} else {

			if (runOnClick) {
				button.onClick.AddListener (() => {
					LoadScene ();

					if (sound != null) {

						audio.Play ();
					}
				});
			}
		}

		// The click handlers read audio only when invoked, so creating it here, after they are
		// added, still happens before any click.
		if (sound != null) {
			audio = gameObject.AddComponent<AudioSource> ();
			audio.clip = sound;
			audio.playOnAwake = false;
		}
	}

	void LoadScene()
	{
		beforeChange.Invoke();
		SceneManager.LoadScene(sceneName);
	}

	public void load(string sceneName)
	{
		this.sceneName = sceneName;

		load();
	}

	public void load()
	{
		if (hasFadeTransition) {
			fade.BeginFade ();				
		} else {
			LoadScene ();
		}

		if (sound != null) {
			audio.Play ();
		}
	}
}
