/*
 * Show and Hide fade the CanvasGroup's alpha to 1 or 0 over 0.1 seconds with DOTween. The three
 * text fields are set by other code.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Scenes.TestScenes.NewNodeAssignerTools
{
    public class NodeTooltip : MonoBehaviour
    {
        public TextMeshProUGUI nodeId;
        public TextMeshProUGUI questId;
        public TextMeshProUGUI tags;
        public CanvasGroup canvasGroup;


        public void Show()
        {
            canvasGroup.DOFade(1, 0.1f);
        }

        public void Hide()
        {
            canvasGroup.DOFade(0, 0.1f);
        }

    }
}
