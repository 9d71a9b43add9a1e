/*
 * Plays a named exo-skeleton sequence each time the sign is enabled and, for any sequence other
 * than Fight, shows a localized victory or defeat title image. The animation-finished handler is
 * subscribed on enable and removed on disable; for the Fight sequence it deactivates the sign when
 * an animation finishes. HideImage fades the sign and its title image out over 0.3 seconds.
 */
using Elrizo.ExoSkeleton;
using Elrizo.Legends.Model.Game.Units;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Elrizo.Localization;

public class FightSignsComponent : MonoBehaviour
{
    Camera mainCamera;
    public ExoSkeletonAnimator animator;
    public string sequenceName;
    public TrackExoPartUI localizedText;

    // Start is called before the first frame update
    void Start()
    {
        mainCamera = Camera.main;
	}
    private void OnEnable()
    {
        animator.animationFinishedEvent += Animator_animationFinishedEvent;
        // Stopping before playing restarts the sequence on every enable.
        animator.Stop();
        animator.Play(sequenceName);
        LoadTextImage();
    }

    private void LoadTextImage()
    {
        if (sequenceName != "Fight")
        {
            var lang = LocalizationManager.instance.currLanguageCode;
            var image = this.localizedText.GetComponentInChildren<Image>(true);
            // Any sequence name other than Fight and Victory is treated as defeat.
            var isVictory = sequenceName == "Victory";
            var txtDefOrVict = isVictory ? "VICTORY" : "DEFEAT";
            this.localizedText.partName = $"TITLE_ENCOUNTER_{txtDefOrVict}";
            image.sprite = DataHelper.LoadLocalizedCombatVictoryDefeat(isVictory, lang);
            image.SetNativeSize();
            this.localizedText.gameObject.SetActive(true);
        }
    }
    public void RefreshLocalization()
    {
        this.LoadTextImage();
    }

    private void OnDisable()
    {
        animator.animationFinishedEvent -= Animator_animationFinishedEvent;
        this.localizedText.gameObject.SetActive(false);
    }

    private void Animator_animationFinishedEvent(string animationName, int animationId)
    {
        if (sequenceName == "Fight")
        {
            gameObject.SetActive(false);
        }
    }

    public void HideImage()
    {
        this.GetComponent<ExoSkeleton.Code.ExoSkeletonUIGraphic>().DOFade(0, 0.3f);
        this.localizedText.GetComponentInChildren<Image>().DOFade(0, 0.3f);
    }
}
