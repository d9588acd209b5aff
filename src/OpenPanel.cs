/*
 * Activates the assigned panel when this object's Button is clicked, adding a Button if none
 * exists, and plays the optional sound through an AudioSource created in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenPanel: MonoBehaviour
{
	public GameObject panel;

	public AudioClip sound;

	AudioSource audio;

	Button button;

	void Start ()
	{
		button = GetComponent<Button> ();

		if (!button) {
			gameObject.AddComponent<Button> ();
			button = GetComponent<Button> ();
		}

		if (sound != null) {
			audio = gameObject.AddComponent<AudioSource> ();
			audio.clip = sound;
		}

		button.onClick.AddListener (() => {
			ShowPanel();
		});
	}

	public void ShowPanel()
	{
		panel.SetActive (true);

		if (sound != null) {

			audio.Play ();
		}
	}
}
