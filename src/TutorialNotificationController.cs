using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A tutorial notification panel: it fades in, holds the navigation focus on its button until the
/// player closes it, then runs the completion callback and is destroyed.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class TutorialNotificationController : MonoBehaviour
{
    public GameObject firstSelected;
    public float fadeDuration = 0.3f;

    private CanvasGroup canvasGroup;
    private Action onNotificationCompletedCallback;
    private bool completed;

    public GameObject FirstSelected => firstSelected;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0f;
    }

    void Start()
    {
        var navController = FindObjectOfType<UINavController>();
        if (navController != null)
            navController.OnObjectShown(gameObject);

        canvasGroup.DOFade(1f, fadeDuration);
        if (firstSelected != null)
            EventSystem.current.SetSelectedGameObject(firstSelected);
    }

    public void SetOnNotificationCompletedCallback(Action onNotificationCompletedCallback)
    {
        this.onNotificationCompletedCallback = onNotificationCompletedCallback;
    }

    /// <summary>
    /// Handler of the panel's button. The guard keeps the callback from running twice while the
    /// panel fades out.
    /// </summary>
    public void OnCloseNotification()
    {
        if (completed)
            return;
        completed = true;

        var navController = FindObjectOfType<UINavController>();
        if (navController != null)
            navController.OnObjectHidden(gameObject);

        canvasGroup.interactable = false;
        canvasGroup.DOFade(0f, fadeDuration).OnComplete(() => Destroy(transform.root.gameObject));

        if (onNotificationCompletedCallback != null)
            onNotificationCompletedCallback();
    }
}
