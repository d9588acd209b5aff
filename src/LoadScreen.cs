/*
 * Half a second after Start, asks the ChangeScene on the same GameObject to load, then raises
 * onHide. fade sets alpha on this Image and on every child Image.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

public class LoadScreen : MonoBehaviour
{
	Color logoColor;

	Image image;

	public UnityEvent onHide;

	Image[] imageChilds;
	Color childColor;

	ChangeScene changeScene;

	void Start ()
	{
		image = GetComponent<Image> ();
		changeScene = GetComponent<ChangeScene> ();

		logoColor = image.color;

		imageChilds = GetComponentsInChildren<Image> ();

		StartCoroutine (hide ());
	}

	void fade(float alpha)
	{
		logoColor.a = alpha;

		image.color = logoColor;

		foreach(Image imageChild in imageChilds){
			childColor = imageChild.color;
			childColor.a = alpha;
			imageChild.color = childColor;
		}
	}

	IEnumerator hide()
	{
		// By the end of this wait ChangeScene.Start has run, so its fade copy and audio exist for
		// load().
		yield return new WaitForSeconds (0.5f);

		changeScene.load ();

		onHide.Invoke ();
	}
}
