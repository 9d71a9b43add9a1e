/*
 * Shows a small tooltip with a scale pop and hides it on the next key press or axis movement.
 * Visibility uses the CanvasGroup alpha when one exists and otherwise the GameObject's active
 * state. Show and ShowByAchievementId differ only in how the attached achievement data is filled:
 * from the hero id of a parent hero panel, or from a given achievement id.
 */
using DG.Tweening;
using Elrizo.Legends.View.Metagame.Screens.HeroRoom;
using TMPro;
using UnityEngine;

public class ComingSoonTooltip : MonoBehaviour
{
    public TextMeshProUGUI message;
    CanvasGroup canvasGroup;
    UnlockableAchievementData unlockData;
    // Start is called before the first frame update
    void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();

        if(canvasGroup != null)
        {
            canvasGroup.alpha = 0f;
        }
        else
        {
            gameObject.SetActive(false);
        }

        unlockData = GetComponent<UnlockableAchievementData>();
    }

    // Update is called once per frame
    void Update()
    {
        float h = Input.GetAxis("Horizontal");
        float v = Input.GetAxis("Vertical");

        // Any nonzero horizontal or vertical axis counts as input, so stick movement hides the
        // tooltip as well as key presses.
        if (Input.anyKeyDown || h > 0 || h < 0 || v > 0 || v < 0)
        {
            if (canvasGroup != null)
            {
                canvasGroup.alpha = 0f;
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

    public void Show(string message = null)
    {
        if (unlockData != null)
        {
            var heroData = GetComponentInParent<UIHeroRoomHeroData>();

            if (heroData != null)
            {
                unlockData.SetupAchievementData(heroData.HeroId);
            }
        }
         
        if (message != null && this.message != null)
        {
            this.message.SetFinalText(message);
        }

        transform.localScale = new Vector3(.9f, .9f, 1);

        // Grows from 90% to full size over 0.3 s after a 0.12 s delay, and becomes visible only
        // when the tween starts. A press in the frame that called Show is therefore handled before
        // the tooltip appears.
        transform.DOScale(Vector3.one, .3f).SetEase(Ease.OutBack).SetDelay(0.12f).OnStart(() => {
            
            if (canvasGroup != null)
            {
                canvasGroup.alpha = 1f;
            }
            else
            {
                gameObject.SetActive(true);
            }          
        });
    }

    public void ShowByAchievementId(string achievementId)
    {
        if (unlockData != null)
        {
            unlockData.SetupAchievementDataById(achievementId);
        }

        transform.localScale = new Vector3(.9f, .9f, 1);

        transform.DOScale(Vector3.one, .3f).SetEase(Ease.OutBack).SetDelay(0.12f).OnStart(() => {

            if (canvasGroup != null)
            {
                canvasGroup.alpha = 1f;
            }
            else
            {
                gameObject.SetActive(true);
            }
        });
    }

}
