using System;
using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// Credits roll: the content scrolls up until its end has passed the top of the view, or until
/// the player leaves with the back or close button (or Cancel). Then the completion callback runs
/// and the credits object is destroyed.
/// </summary>
public class CreditsScreenController : MonoBehaviour
{
    public RectTransform viewport;
    public RectTransform content;
    /// <summary>
    /// Scroll speed in canvas units per second.
    /// </summary>
    public float scrollSpeed = 60f;
    public GameObject backButton;
    public GameObject closeButton;
    public string endGamePlaylist = "EndGameMusic";

    private Action onCompletedCallback;
    private bool playingEndGameMusic;
    private bool completed;
    private float startY;

    void Start()
    {
        startY = content.anchoredPosition.y;
    }

    public void SetOnCompletedCallback(Action onCompletedCallback)
    {
        this.onCompletedCallback = onCompletedCallback;
    }

    /// <summary>
    /// After the last fight the credits play their own music; the usual music comes back when they
    /// end.
    /// </summary>
    public void PlayEndGameMusic()
    {
        playingEndGameMusic = true;
        MasterAudio.StopPlaylist();
        MasterAudio.StartPlaylist(endGamePlaylist);
    }

    /// <summary>
    /// At the end of the game there is no menu to go back to, so only the close button is offered.
    /// </summary>
    public void HideBackButtonAndShowCloseButton()
    {
        if (backButton != null)
            backButton.SetActive(false);
        if (closeButton != null)
            closeButton.SetActive(true);
    }

    public void Update()
    {
        if (completed)
            return;

        if (Input.GetButtonDown("Cancel"))
        {
            Complete();
            return;
        }

        var position = content.anchoredPosition;
        position.y += scrollSpeed * Time.deltaTime;
        content.anchoredPosition = position;

        float viewHeight = viewport != null ? viewport.rect.height : 0f;
        if (position.y - startY >= content.rect.height + viewHeight)
        {
            Complete();
        }
    }

    /// <summary>
    /// Handler of both the back and the close button.
    /// </summary>
    public void OnCloseButton()
    {
        Complete();
    }

    private void Complete()
    {
        // The guard keeps the callback from running twice.
        if (completed)
            return;
        completed = true;

        if (playingEndGameMusic)
        {
            MasterAudio.StartPlaylist("Music");
        }

        if (onCompletedCallback != null)
            onCompletedCallback();

        Destroy(transform.root.gameObject);
    }
}
