/*
 * Waits 5.9 seconds after Start, then loads the scene at build index 1. The coroutine is started
 * by name, so a subclass override of changeScene runs in its place.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class Intro : MonoBehaviour
{
    private const float ANIM_DURATION = 5.9f;

    public GameObject loadingSprite;

    void Start()
    {
        StartCoroutine("changeScene");
    }

    protected virtual IEnumerator changeScene()
    {
        yield return new WaitForSeconds(ANIM_DURATION);
        SceneManager.LoadScene(1);
    }

    private void showLoading()
    {
        loadingSprite.SetActive(true);
    }
}
