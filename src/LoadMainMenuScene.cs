/*
 * Makes sure a FadeScreen exists and fades in on Start. StartGame fades out and loads the
 * mainScreen scene, and SplashVideoController calls it on the copy of this component on its own
 * GameObject.
 */
using Elrizo.Legends;
using Elrizo.Legends.View.Screens.Transition;
using System.Collections;
using UnityEngine;

public class LoadMainMenuScene : MonoBehaviour
{
    public FadeScreen fadeScreenPrefab;

    private void Awake()
    {
        // Close FadeIn
        if (FadeScreen.Instance == null)
        {
            Instantiate(fadeScreenPrefab);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Relies on Awake having created the FadeScreen when none existed.
        FadeScreen.Instance.ShowFadeIn(false);
    }

    public void StartGame()
    {
        StartCoroutine(StartGameCoroutine());
    }

    IEnumerator StartGameCoroutine()
    {
        // Close fading - Call this to do the beautiful "Black screen fading effect :)"
        if (FadeScreen.Instance != null)
        {
            FadeScreen.Instance.ShowFadeOut(true, false);
            yield return new WaitForSeconds(1);
        }
        else
        {
            // With no fade screen, only one frame passes before the switch.
            yield return null;
        }

        MetaGameScene.usingPackedAssets =
            (Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.OSXPlayer && Application.platform != RuntimePlatform.WindowsEditor);

        TransitionSceneComponent.TransitionToNextScene("scenes", SceneDB.GetScene("mainScreen"));

        yield return null;
    }
}
