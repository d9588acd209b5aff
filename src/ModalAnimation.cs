/*
 * Slides a UI object in from off-screen when it first starts and whenever it is re-enabled after
 * an entrance or exit; hide() slides it out. The resting position is captured once in Start and
 * each entrance tweens back to it. The exit tween ends by firing onCompleteExit, deactivating the
 * object and restoring that position.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class ModalAnimation : MonoBehaviour {
	public enum AnimationDirection {
		Top,
		Right,
		Bottom,
		Left
	}

	public float delay;

	public Ease enterEase;
	public ModalAnimation.AnimationDirection enterDirection;
	public float enterDuration;
	public AudioClip enterSound;

	public Ease exitEase;
	public AnimationDirection exitDirection;
	public float exitDuration;
	public AudioClip exitSound;

	public UnityEvent onCompleteExit;

	AudioSource enterAudio;
	AudioSource exitAudio;

	Tweener tweener;

	bool runAgain;

	Vector2 transformPositionOrigin;

	void Start () {
		transformPositionOrigin = transform.position;

		if (enterSound != null) {
			enterAudio = gameObject.AddComponent<AudioSource> ();
			enterAudio.clip = enterSound;
			enterAudio.playOnAwake = false;
		}

		if (exitSound != null) {
			exitAudio = gameObject.AddComponent<AudioSource> ();
			exitAudio.clip = exitSound;
			exitAudio.playOnAwake = false;
		}

		show ();
	}

	void show()
	{
		Vector2 position = transform.position;

		Vector2 newPos = getNewPosition (position, enterDirection);

		transform.position = newPos;

		tweener = transform.DOMove (transformPositionOrigin, enterDuration);
		tweener.SetEase (enterEase);
		// Both tweens share this id, so DOTween calls made by id can reach this object's motion.
		tweener.SetId ("general_ui_" + this.gameObject.name);
		tweener.OnComplete (isEntranceComplete);

		if (delay > 0) {
			tweener.SetDelay (delay);
		}

		if (enterAudio != null) {
			enterAudio.Play ();
		}
	}

	void isEntranceComplete(){
		runAgain = true;
	}

	/// <summary>
	/// Offsets by one full screen width or height in pixels. For example, on a 1920-pixel-high
	/// screen, Top starts 1920 above the given y.
	/// </summary>
	Vector2 getNewPosition(Vector2 position, AnimationDirection animDirection){
		Vector2 newPos;

		newPos = position;

		switch (animDirection) {
			case AnimationDirection.Top:

				newPos.y += Screen.height;

				break;

			case AnimationDirection.Right:

			newPos.x += Screen.width;

				break;

			case AnimationDirection.Bottom:
		
			newPos.y -= Screen.height;

				break;

			case AnimationDirection.Left:

			newPos.x -= Screen.width;

				break;
		}

		return newPos;
	}

	void OnEnable(){
		// runAgain is false on the first enable, when Start has not run yet and will call show
		// itself.
		if (runAgain) {
			show ();
		}
	}

	public void hide()
	{
		Vector2 position = transform.position;

		Vector2 newPos = getNewPosition (position, exitDirection);

		if (exitAudio != null) {
			exitAudio.Play ();
		}

		transform.position = transformPositionOrigin;

		// Kills any entrance tween still running, so it cannot pull the object back while it
		// exits.
		transform.DOKill ();
		tweener = transform.DOMove (newPos, exitDuration);
		tweener.OnComplete (forceHide);
		tweener.SetEase (exitEase);
		tweener.SetId ("general_ui_" + this.gameObject.name);
	}

	void forceHide(){
		runAgain = true;

		onCompleteExit.Invoke ();

		this.gameObject.SetActive (false);

		transform.position = transformPositionOrigin;		
	}
}
