/*
 * Pulses loadingText's alpha while it waits 1.5 seconds, then loads build index scene
 * asynchronously; the coroutine yields each frame until the load finishes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SceneLoader : MonoBehaviour
{
	private bool loadScene;
	[SerializeField] private int scene;
	[SerializeField] private Image loadingText;

	private void Start()
	{ 	
		loadScene = true;
		StartCoroutine(LoadNewScene());
	}
	
	private void Update()
	{
		// PingPong(Time.time, 1) moves alpha from 0 to 1 and back every 2 seconds.
		if (loadScene)
			loadingText.color = new Color(loadingText.color.r, loadingText.color.g, loadingText.color.b, Mathf.PingPong(Time.time, 1));
	}

	IEnumerator LoadNewScene()
	{
		yield return new WaitForSeconds(1.5f);
		AsyncOperation async = Application.LoadLevelAsync(scene);
		while (!async.isDone)
		{
			yield return null;
		}
	}
}
