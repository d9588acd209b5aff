/*
 * Draws a full-screen texture whose alpha rises to 1, calls the fade-out callback, then falls back
 * to 0, where it hides its GameObject and calls the completion callback. BeginFade starts a cycle
 * only when none is running, and isComplete reports whether the last cycle has finished.
 */
using UnityEngine;
using DG.Tweening;

public class FadeLocalTransition: MonoBehaviour
{
	public delegate void FadeOutCallback();

	public Texture2D fadeOutTexture;
	public float fadeSpeed = 0.8f;

	int drawDepth = -1000;
	int fadeDir =  1;

	float alpha;

	GameObject curtain;

	protected FadeOutCallback fadeOutCallback;
	protected FadeOutCallback fadeCompleteCallback;

	bool isActive;
	bool isFullFade;
	bool isFadeComplete;

	void Start ()
	{
		this.gameObject.SetActive (false);

		isActive = false;

		isFadeComplete = true;
	}

	void Update()
	{
		// Clamp01 lands exactly on 1, so the equality holds, and isFullFade makes the callback
		// fire once per cycle.
		if( alpha == 1 && !isFullFade ){
			if( fadeOutCallback != null ){
				fadeOutCallback();
			}

			isFullFade = true;
			fadeDir = -1;
		}

		if( alpha == 0 && isActive){
			isActive = false;

			this.gameObject.SetActive (false);

			isFadeComplete = true;

			if(fadeCompleteCallback != null){
				fadeCompleteCallback();

			}
		}
	}

	void OnGUI()
	{
		// This step is applied on each OnGUI call, which can happen more than once a frame. At one
		// call per frame with fadeSpeed 0.8, going from 0.1 to 1 takes about 1.1 s.
		alpha += fadeDir * fadeSpeed * Time.deltaTime;

		alpha = Mathf.Clamp01(alpha);

		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);
		GUI.depth = drawDepth;

		GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), fadeOutTexture);
	}

	public bool BeginFade()
	{
		bool isFirst = isActive == false;

		if (!isActive) {

			this.gameObject.SetActive (true);
			isActive = true;

			alpha = 0.1f;

			isFullFade = false;

			fadeDir = 1;

			isFadeComplete = false;
		}

		return isFirst;
	}

	public void forceFadeIn(){
		fadeDir = -1;
	}

	public void onFadeOut(FadeOutCallback fadeOnCallback)
	{		
		fadeOutCallback = fadeOnCallback;
	}

	public void onFadeComplete(FadeOutCallback fadeCompleteCallback)
	{		
		this.fadeCompleteCallback = fadeCompleteCallback;
	}

	public bool isComplete(){
		return isFadeComplete;
	}
}
