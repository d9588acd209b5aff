/*
 * Runs the three Model Init calls in Awake, before any Start.
 */
using Model;
using UnityEngine;

public class InitModel : MonoBehaviour
{
    private void Awake()
    {
        MultilanguageManager.Init(null);
        MultilanguageSounds.Init();
        MultilanguageStrings.Init();
    }
}
