/*
 * Plays the end-of-battle victory or defeat sign. Show starts the one-shot Victory or Defeat
 * animation, and the finished-animation handler then switches to the matching looping idle and
 * sets IsOnIdle. LoadTextImage shows the title sprite for the current language.
 */
using Elrizo.ExoSkeleton;
using Elrizo.Localization;
using UnityEngine;
using UnityEngine.UI;

public class VictorySignComponent : MonoBehaviour
{
	public ExoSkeletonAnimator exoSkeletonAnimator;
	public TrackExoPartUI localizedText;
	private bool won;
	private string idleAnimation;
	private bool onIdle;
	public GameObject winParticlesVFX;

	private void Awake()
	{
		exoSkeletonAnimator.gameObject.SetActive(false);
		exoSkeletonAnimator.animationFinishedEvent += Animator_animationFinishedEvent;
	}

	private void Animator_animationFinishedEvent(string animationname, int animationid)
	{
		// The idle name comes from the last Show call, for example VictoryIdle.
		exoSkeletonAnimator.Play(idleAnimation, looping: true);
		onIdle = true;
	}

	public void Show(bool won)
	{
		exoSkeletonAnimator.gameObject.SetActive(true);
		this.won = won;
		string text = (won ? "Victory" : "Defeat");
		idleAnimation = text + "Idle";
		exoSkeletonAnimator.Play(text, looping: false);
		LoadTextImage();
		// Particles are shown only on a win.
		winParticlesVFX.SetActive(won);
	}

	private void LoadTextImage()
	{
		LocalizationManager.LanguageCode currLanguageCode = LocalizationManager.instance.currLanguageCode;
		Image componentInChildren = localizedText.GetComponentInChildren<Image>();
		string arg = (won ? "VICTORY" : "DEFEAT");
		localizedText.partName = $"TITLE_SCREEN_{arg}";
		componentInChildren.sprite = DataHelper.LoadLocalizedVictoryScreenVictoryDefeat(won, currLanguageCode);
		componentInChildren.SetNativeSize();
		localizedText.gameObject.SetActive(true);
	}

	public void RefreshLocalization()
	{
		// Reloads the title for the current language, using the result stored by the last Show
		// call.
		LoadTextImage();
	}

	public bool IsOnIdle => onIdle;
}
