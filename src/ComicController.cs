/*
 * Plays a multi-page comic driven by an Animator, with taps or the Submit and Cancel buttons
 * moving it forward. While a page is still animating, a tap skips to the end of that page. Once
 * the page is finished, a tap fires that page's hide trigger and advances the page index. After
 * pagesCount advances the comic completes: it notifies the nav controller, restores the music,
 * runs the callback, then fades out and destroys itself. The shared flags isPageFinished, skipping
 * and completed decide which branch each tap takes. For Arabic, Awake mirrors the comic layout.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using Elrizo.Legends;
using DG.Tweening;
using System;
using TMPro;
using System.Linq;
using UnityEngine.EventSystems;
using Elrizo.Legends.Utils;
using Elrizo.Localization;

public class ComicController : MonoBehaviour
{
    public UnityEngine.UI.Image background;
    public TextMeshProUGUI tapToContinueText;

    /// <summary>
    /// isPageFinished picks between skipping and advancing, skipping blocks a repeated skip until
    /// OnPageFinished clears it, and completed makes completion run once.
    /// </summary>
    Animator animator;
    int currentPageIndex;
    bool isPageFinished;
    bool skipping;
    bool completed;

    /// <summary>
    /// Counts page advances, not pages shown. With 2, the second advance sets currentPageIndex to 2
    /// and completes the comic.
    /// </summary>
    public int pagesCount = 2;
    public string localizationKeyNextPageText = "COMIC_NEXT_PAGE_TEXT";
    public string localizationKeyTapToContinueCoText = "COMIC_TAP_TO_CONTINUE";
    /// <summary>
    /// A 1-based page number is appended, so page index 0 uses the trigger "HidePage1".
    /// </summary>
    string hideAnimationTrigger = "HidePage";
    public bool playMusic = true;
    private Action onComicCompletedCallback;
    private float arrowXOriPos;
    
    public GameObject arrow;

    void Awake()
    {
        // The starting x is kept so each tap can snap the arrow back to it.
        arrowXOriPos = arrow.transform.localPosition.x;

        currentPageIndex = 0;

        // Invoke with zero delay schedules the music start instead of running it inside Awake.
        if(playMusic)
            Invoke("PlayComicMusic", 0f);

        animator = GetComponent<Animator> ();

        // The first page shows the next-page text, and every advance swaps in the tap-to-continue
        // text.
        LocalizationComponent.SetLocalizableText(tapToContinueText, localizationKeyNextPageText, false, null);

        if (LocalizationManager.instance.currLanguageCode == LocalizationManager.LanguageCode.AR)
        {
            var comicParent = this.transform.Find("SafeArea/ComicParent");

            if (comicParent != null)
            {
                // Negating the x scale mirrors the whole comic for right-to-left reading.
                comicParent.localScale = new Vector3(-comicParent.localScale.x, comicParent.localScale.y, 1);

                // Each TextMeshProUGUI under this object gets its x scale negated too, so text
                // inside the mirrored parent reads the right way round. Objects marked with
                // MirrorIfThisComponentPresent are flipped the same way.
                GetComponentsInChildren<TextMeshProUGUI>().ForEach(t => { t.transform.localScale = new Vector3(-t.transform.localScale.x, t.transform.localScale.y, 1); });
                GetComponentsInChildren<MirrorIfThisComponentPresent>().ForEach(i => i.transform.localScale = new Vector3(-i.transform.localScale.x, i.transform.localScale.y, 1));
            }
            else
            {
                Debug.LogWarning("SafeArea/ComicParent doesn't found!");
            }            
        }
    }

    void Start()
    {
        var navController = FindObjectOfType<UINavController>();
        if (navController != null)
            navController.OnObjectShown(gameObject);


        // Selecting the arrow gives it keyboard and gamepad focus.
        EventSystem.current.SetSelectedGameObject(arrow);
    }

    public void SetOnComicCompletedCallback(Action onComicCompletedCallback)
    {
        this.onComicCompletedCallback = onComicCompletedCallback;
    }

    public void OnPageFinished()
    {
        isPageFinished = true;
        skipping = false;
    }

    // called from within animation
    public void OnPageHidden(int pageNumber)
    {
        GameObject.Find("Page" + pageNumber).SetActive(false);
    }

    public void OnTouchDown()
    {
        arrow.transform.localPosition = new Vector3(arrowXOriPos, arrow.transform.localPosition.y, 1);
        EventSystem.current.SetSelectedGameObject(arrow);

        // A tap during the animation skips to its end, and the next tap advances.
        if (!isPageFinished)
        {
            Skip();
        }
        else
        {
            MasterAudio.PlaySound("krl_sfx_mapGeneric_comicNext");

            isPageFinished = false;
            // The trigger is built before the increment, so it hides the page being left.
            animator.SetTrigger(HideAnimationTriggerCurrentPage());
            currentPageIndex++;

            LocalizationComponent.SetLocalizableText(tapToContinueText, localizationKeyTapToContinueCoText, false, null);

            CompleteIfLastPage();
        }
    }

    #region SkipPage

    string HideAnimationTriggerCurrentPage()
    {
        return hideAnimationTrigger + (currentPageIndex + 1);
    }

    void Skip()
    {
        if (!skipping)
        {
            MasterAudio.PlaySound("krl_sfx_mapGeneric_comicSkip");

            skipping = true;

            // A state hash of 0 keeps the current state on layer 0 and jumps it to 99% of its
            // normalized time.
            animator.Play(0, 0, 0.99f);
            // Marks the page finished at once, so the next tap advances, and clears skipping.
            OnPageFinished();
        }
    }
    #endregion

    #region Complete comic

    void CompleteIfLastPage()
    {
        // The check is equality, so completion happens exactly when the advance count reaches
        // pagesCount.
        if (currentPageIndex == pagesCount)
        {
            CompleteComic();
        }
    }

    void CompleteComic()
    {
        if (!completed)
        {
            var navController = FindObjectOfType<UINavController>();
            if (navController != null)
                navController.OnObjectHidden(gameObject);

            completed = true;

            FadeOutComicMusic();

            if (onComicCompletedCallback != null)
                onComicCompletedCallback();

            // to avoid disappear the comics
            if (!name.ToLower().StartsWith("comictutorialoutro"))
            {
                background.DOFade(0.0f, 1.0f).OnComplete(() => Destroy(gameObject));

                // If the current animation has not reached its end, the object is hidden at once.
                if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
                    gameObject.SetActive(false);

            }
        }
    }
    #endregion

    #region Audio
    void PlayComicMusic()
    {
        MasterAudio.StopPlaylist();
        // UI sound effects stay muted while the comic music plays.
        MasterAudio.MuteBus("UISoundsFX");
        MasterAudio.StartPlaylist("ComicMusic");
    }

    void FadeOutComicMusic()
    {
        // The UI effects bus is unmuted one second later, and only if sound effects are enabled.
        if (SROptions.Current.DefaultContainer.IsSoundFXOn) {
            Invoke("UnmuteSFXBus", 1f);
        }

        MasterAudio.FadePlaylistToVolume(1f, 1f);
        MasterAudio.StartPlaylist("Music");
    }

    void UnmuteSFXBus()
    {
        MasterAudio.UnmuteBus("UISoundsFX");
    }
    #endregion

    public void Update()
    {
        // Submit or Cancel acts as a tap.
        if ((Input.GetButtonDown("Submit") ||
            Input.GetButtonDown("Cancel")))
        {
            OnTouchDown();
        }
    }
}
