/*
 * Fades a full-screen texture in and out, with isLocal picking the mode. A non-local fade marks
 * itself DontDestroyOnLoad at full opacity, so it survives the scene change its callback starts;
 * the next scene's load reverses it, and it destroys itself at 0. A local fade reverses only
 * through forceFadeIn, then deactivates and calls its completion callback.
 */
using UnityEngine;
using DG.Tweening;

public class FadeTransition: MonoBehaviour
{
	public delegate void FadeOutCallback();
	public bool isLocal;

	public Texture2D fadeOutTexture;
	public float fadeSpeed = 0.8f;

	int drawDepth = -1000;
	int fadeDir =  1;

	float alpha;

	GameObject curtain;

	protected FadeOutCallback fadeOutCallback;
	protected FadeOutCallback fadeCompleteCallback;

	bool isActive;
	bool isComplete;

	void Start ()
	{
		this.gameObject.SetActive (false);
	}

	void Update()
	{
		// isComplete keeps the full-opacity callback, which can load a scene, from firing every
		// frame while alpha stays at 1.
		if( alpha == 1 && !isComplete){
			if(!isLocal)
				DontDestroyOnLoad (this.gameObject);

			if( fadeOutCallback != null ){
				fadeOutCallback();
			}

			isComplete = true;
		}

		if( alpha == 0 && isActive){
			if(!isLocal)
				Destroy (this.gameObject);
			else {	
				isActive = false;
				
				this.gameObject.SetActive (false);

				if(fadeCompleteCallback != null){
					fadeCompleteCallback();
				}
			}
		}
	}

	void OnGUI()
	{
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

			alpha = 0.01f;

			// Non-local instances are not reset here; each one runs a single cycle before it
			// destroys itself.
			if(isLocal){
				isComplete = false;
				fadeDir = 1;
			}
		}

		return isFirst;
	}

	void OnLevelWasLoaded()
	{
		if (!isLocal) {
			fadeDir = -1;
		}
	}

	public void forceFadeIn(){
		if (isLocal) {
			fadeDir = -1;
		}
	}

	public void onFadeOut(FadeOutCallback fadeOnCallback)
	{		
		fadeOutCallback = fadeOnCallback;
	}

	public void onFadeComplete(FadeOutCallback fadeCompleteCallback)
	{		
		this.fadeCompleteCallback = fadeCompleteCallback;
	}
}
