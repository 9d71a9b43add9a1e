/*
 * A singleton overlay that survives scene loads and covers the screen during transitions.
 * ShowFadeOut marks the input controller as in transition and deactivates every particle system
 * object. It also fades music to silence and limits the main camera to UI layers. It then fades
 * the overlay to opaque over 0.75 seconds, optionally with localized tips and loading text.
 * ShowFadeIn clears the transition flag, restores music and fades the overlay out. The updating
 * flag is true while either tween runs.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.TV;
using TMPro;
using UnityEngine;

public class FadeScreen : MonoSingleton<FadeScreen>
{
    public CanvasGroup canvasGroup;
    public CanvasGroup contentCanvasGroup;
    public TextMeshProUGUI tips;
    public List<ExoSkeletonAnimator> exoAnimators;
    public TextMeshProUGUI loadingText;
    private Tweener moveIt;
    public bool updating;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        tips.SetFinalText("");
    }

    public Tweener ShowFadeIn(bool withLoading = true)
    {
        // Passing true also finds an inactive input controller.
        var inputController = FindObjectOfType<GameControllerBaseInput>(true);
        if (inputController != null)
        {
            inputController.isTransitionScene = false;
        }
        updating = true;
        var cam = Camera.main;
        MasterAudio.FadeAllPlaylistsToVolume(1);
        // The loading content is shown only when requested; at alpha 0 Update also stops the
        // skeleton animators.
        contentCanvasGroup.alpha = withLoading ? 1 : 0;
        return canvasGroup.DOFade(0f, 0.75f).OnComplete(() =>
        {
            updating = false;
        });
    }

    public Tweener ShowFadeOut(bool withLoading = true, bool withTips = true)
    {
        var inputController = FindObjectOfType<GameControllerBaseInput>(true);
        if (inputController != null)
        {
            inputController.isTransitionScene = true;
        }
        var ps = FindObjectsOfType<ParticleSystem>();
        // Particle objects are deactivated, not just stopped, so they vanish at once instead of
        // finishing behind the overlay.
        ps?.ForEach(p => p.gameObject.SetActive(false));
        updating = true;
        var cam = Camera.main;
        MasterAudio.FadeAllPlaylistsToVolume(0);
        contentCanvasGroup.alpha = withLoading ? 1 : 0;
        if (withLoading && withTips)
        {
            tips.SetLocalizableText("LOADING_SCREEN_TIPS_");
            loadingText.SetLocalizableText("LOADING_TEXT");
        }

        var camera = Camera.main;
        if (camera != null)
        {
            // The AND keeps only the UI bit, and only if it was already in the mask; it never adds
            // UI.
            camera.cullingMask &= LayerMask.GetMask("UI");
        }
        return canvasGroup.DOFade(1f, 0.75f).OnComplete(() =>
        {
            updating = false;
        });
    }

    public void Update()
    {
        // The animators run only while both the overlay and its loading content are visible.
        bool show = canvasGroup.alpha > 0 && contentCanvasGroup.alpha > 0;
        foreach (var anim in exoAnimators)
        {
            anim.enabled = show;
        }
    }
}
