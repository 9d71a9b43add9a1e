/*
 * Runs the startup splash. Unless mods skip it, it picks a video clip from the screen's aspect
 * ratio and width, plays it, then shows an animated logo and hands off to LoadMainMenuScene on the
 * same GameObject. Clips load from Resources under a codec folder chosen by codeToUse, which the
 * 4:3 path can switch to H264 before the load, and a one-shot static override clip replaces the
 * first lookup. Key presses can skip only once the video has been watched in full: the first press
 * jumps to the logo, and a later press stops the logo and loads the main menu at once.
 */
using DG.Tweening;
using ExoSkeleton.Code;
using Elrizo.ExoSkeleton;
using Elrizo.Legends;
using Elrizo.Legends.Builds;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Localization;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class SplashVideoController : MonoBehaviour
{
    public VideoPlayer videoPlayer;
    public const string H265 = "H265";
    public const string H264 = "H264";

    /// <summary>
    /// Codec folder name placed in every clip path; it stays H265 unless UseH265 is set to false.
    /// </summary>
    private static string codeToUse = H265;
    public const string FOLDER_ROOT = "Videos/AppleSplashVideos/";

    /// <summary>
    /// Consumed by the next FindVideoClip call, which returns it and then clears it.
    /// </summary>
    public static VideoClip overrideVideoClip = null;

    public static bool UseH265
    {
        get { return codeToUse == H265; }
        set { if (value == true) { codeToUse = H265; } else { codeToUse = H264; } }
    }

    public ExoSkeletonAnimator ihLogo;
    public CanvasGroup ihLogoCanvas;

    private void Awake()
    {
        ModManager.OnGameStart();

        if (ModManager.skipSplashScreen == true)
        {
            // Leaves Awake right after starting the transition, so no video or logo is prepared.
            Elrizo.Legends.View.Screens.Transition.TransitionSceneComponent.TransitionToNextScene("scenes", SceneDB.GetScene("mainScreen")); ;
            return;
        }

        ihLogoCanvas.alpha = 0f;

        if (BuildFlavors.config.showSplashVideos == true)
        {
            //Setting Video Clip Based on the Aspect Ratio and Resolutions
            SetVideoClipByAspectAndResolution();

            videoPlayer.loopPointReached += VideoWasPlayed;
            videoPlayer.Play();
        }
        else
        {
            // Invoke with zero delay defers the logo sequence instead of starting it inside Awake.
            Invoke("GoToAtlasScreen", 0.0f);
        }
    }

    void VideoWasPlayed(VideoPlayer source)
    {
        Debug.Log(string.Format("VideoWasPlayed  {0} - {1} - {2}", SplashVideoController.codeToUse, Time.timeSinceLevelLoad, videoPlayer.clip.name));

        // Clearing the first-watch flag after a full playback is what lets Update accept skip
        // presses from then on.
        if (UserSettings.SplashScreenFirstWatch == true)
        {
            UserSettings.SplashScreenFirstWatch = false;
        }

        Invoke("GoToAtlasScreen", 0.0f);
    }

    void GoToAtlasScreen()
    {
        // We can add Animations When Transitioning into Atlas screen.
        StartCoroutine(ShowIHLogoAndThenGoToAtlas());
    }

    bool loadingIHLogo = false;
    bool loadingMainMenu = false;

    IEnumerator ShowIHLogoAndThenGoToAtlas()
    {
        videoPlayer.Stop();
        // Also set when the video ends on its own, so a key press during the logo goes to the
        // second branch in Update.
        loadingIHLogo = true;

        // Let the Video stop for a frame. We want to also pre-render the IH Logo so no stall happens.
        yield return new WaitForEndOfFrame();

        // Show the Logo
        yield return new WaitForSeconds(.25f);

        ihLogoCanvas.alpha = 1f;

        // Fade in the Logo
        var ihRenderer = this.ihLogo.GetComponent<ExoSkeletonUIGraphic>();
        ihRenderer.color = Color.black;
        ihRenderer.DOColor(Color.white, .35f).SetUpdate(true);

        // Play the Animation
        ihLogo.Play("Idle");

        ihLogo.GetComponent<AudioSource>().PlayDelayed(.5f);

        // Hold for a few seconds
        yield return new WaitForSeconds(4f);

        // Fade out the Logo
        ihRenderer.DOColor(Color.black, .25f).SetUpdate(true);

        yield return new WaitForSeconds(.25f);

        Debug.Log(string.Format("VideoWasPlayed - ReallyLoadingAtlas {0}", Time.timeSinceLevelLoad));

        // Finally load the main menu.
        GetComponent<LoadMainMenuScene>().StartGame();

        yield return null;
    }


    void SetVideoClipByAspectAndResolution()
    {

        float screenRatio = (float)Screen.width / Screen.height;

        Debug.Log("Aspect Ratio:" + screenRatio.ToString());

        // Checks run from widest to narrowest. For example, 1920x1080 gives 1.777 and takes the
        // 16:9 branch, 2560x1600 gives exactly 1.6 and takes the 16:10 branch, and 2048x1536 gives
        // 1.333 and takes the 4:3 branch. A ratio between 1.43 and 1.74 other than 1.6 takes the
        // next branch, and a ratio below 1.33 assigns no clip.
        if (screenRatio >= 1.87) // 19.5:9defaultAspect = 2.165f; (19.5 / 9) // ~1.87
        {
            Debug.Log("19.5:9");
            videoPlayer.clip = Get19_5x9VideoClipByResolution();
        }
        else if (screenRatio >= 1.74) // 16:9 = 1.78; (16 / 9) // ~1.74
        {
            Debug.Log("16:9");
            videoPlayer.clip = Get16x9VideoClipByResolution();
        }
        else if (Mathf.Abs(screenRatio - 1.6f) < Mathf.Epsilon) // 16:10 = 1.6; (16 / 10)
        {
            Debug.Log("16:10");
            videoPlayer.clip = Get16x10VideoClipByResolution();
        }
        else if (screenRatio >= 1.43f) // 4.3:3; (4.3 / 3) ~1.43
        {
            Debug.Log("4.3:3");
            videoPlayer.clip = Get4_3x3VideoClipByResolution();
        }
        else if (screenRatio >= 1.33) // 4:3 = 1.33; (4 / 3)
        {
            Debug.Log("4:3 or other");
            videoPlayer.clip = Get4x3VideoClipByResolution();
        }
    }

    private VideoClip Get4_3x3VideoClipByResolution()
    {
        return FindVideoClip("4.3x3/4.3x3_Landscape");
    }


    private VideoClip Get4x3VideoClipByResolution()
    {
        // Switching the codec here changes codeToUse before FindVideoClip builds its path, so this
        // load and any later one use the H264 folder.
        if(Screen.width == 2048) // iPad Mini != supported
        {
            UseH265 = false;
        }

        return FindVideoClip("4x3/4x3_Landscape");
    }

    private VideoClip Get16x9VideoClipByResolution()
    {
        int screenWidth = Screen.width;

        //1920×1080 (16:9)
        //1366×768 (16:9)
        //1334×750 (16:9)
        //1136×640 (16:9)
        if (screenWidth == 1920 || screenWidth == 1366 || screenWidth == 1334 || screenWidth == 1136)
        {
            return FindVideoClip("16x9/1920_1366_1334_1136/16x9_Landscape_1920");
        }
        //2560×1440 (16:9)
        //2208×1242 (16:9)
        else if (screenWidth == 2560 || screenWidth == 2208)
        {
            return FindVideoClip("16x9/2560_2208/16x9_Landscape_2560");
        }
        //4096 x 2160 (16:9)
        //3840×2160 (16:9)
        else if (screenWidth == 4096 || screenWidth == 3840)
        {
            return FindVideoClip("16x9/4096_3840/16x9_Landscape_4096");
        }
        //5120 x 2880 (16:9)
        else if (screenWidth >= 5120)
        {
            return FindVideoClip("16x9/5120_and_higher/16x9_Landscape_5120");
        }

        // Widths not listed above fall back to the 19.5:9 clip.
        return FindVideoClip("19.5x9/19.5x9_Landscape");
    }

    private VideoClip Get16x10VideoClipByResolution()
    {
        int screenWidth = Screen.width;

        //1440x900 (16:10)
        //1280x800 (16:10)
        if (screenWidth == 1440 || screenWidth == 1280)
        {
            return FindVideoClip("16x10/1440_1280/16x10_Landscape_1440");
        }
        //2880x1800 (16:10)
        //2560x1600 (16:10)
        //2304x1440 (16:10)
        else if (screenWidth == 2560 || screenWidth == 2304 || screenWidth == 2880)
        {
            return FindVideoClip("16x10/2880_2560_2304/16x10_Landscape_2880");
        }

        // Any other 16:10 width also falls back to the 19.5:9 clip.
        return FindVideoClip("19.5x9/19.5x9_Landscape");
    }

    private VideoClip Get19_5x9VideoClipByResolution()
    {
        return FindVideoClip("19.5x9/19.5x9_Landscape");
    }

    public VideoClip FindVideoClip(string name)
    {
        if (overrideVideoClip != null)
        {
            Debug.Log("Video OVERRIDEN with " + overrideVideoClip.originalPath + " - orig:" + codeToUse + " - " + name);

            VideoClip tmpClip = overrideVideoClip;

            overrideVideoClip = null;

            return tmpClip;
        }

        // For example, with H265 and the 4:3 name the path is
        // Videos/AppleSplashVideos/H265/4x3/4x3_Landscape.
        return ResourcesWrapper.Load<VideoClip>(FOLDER_ROOT + codeToUse + "/" + name);
    }

    // Update is called once per frame
    void Update()
    {
        // The first accepted press removes the end-of-video handler so the logo sequence is not
        // started twice, then starts that sequence directly.
        if (Input.anyKeyDown && UserSettings.SplashScreenFirstWatch == false && loadingIHLogo == false)
        {
            loadingIHLogo = true;
            videoPlayer.loopPointReached -= VideoWasPlayed;
            videoPlayer.Stop();
            GoToAtlasScreen();
        }
        else if(Input.anyKeyDown && UserSettings.SplashScreenFirstWatch == false && loadingMainMenu == false)
        {
            loadingMainMenu = true;
            base.StopAllCoroutines();
            GetComponent<LoadMainMenuScene>().StartGame();
        }
    }
}
