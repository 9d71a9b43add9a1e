/*
 * Hides four input-type icons at start and, on the first key or button press, fades this object's
 * CanvasGroup out over 0.35 seconds and then deactivates it.
 */
using DG.Tweening;
using Elrizo.Legends.Builds;
using UnityEngine;

public class IconsController : MonoBehaviour {

	public GameObject gamepad;
	public GameObject mouse;
	public GameObject siri;
	public GameObject touch;

	private bool alreadyPressed;

	void Start()
	{
		if (!BuildFlavors.config.showSplashVideos)
		{
			gameObject.SetActive(false);
		}

		gamepad.SetActive(false);
		mouse.SetActive(false);
		siri.SetActive(false);
		touch.SetActive(false);
	}

	void Update ()
	{
		if (!alreadyPressed)
		{
            if (Input.anyKey)
            {
                // Set before the fade starts so later frames don't start another tween.
                alreadyPressed = true;
                GetComponent<CanvasGroup>().DOFade(0, 0.35f).OnComplete(() =>
                {
                    gameObject.SetActive(false);
                }
            );
            }
		}
	}
}
