/*
 * Positions and animates a tooltip panel next to the UI element that owns it, and hides it again.
 * ShowTooltip either places the panel straight over the owner or runs the Show coroutine. Show
 * sizes the panel to the owner and sets the text container above it. It then checks visibility
 * through the tooltip camera, steps the container and its pointer through fallback placements, and
 * writes the final placement back onto the owner. Hiding, by call or by a cancel event, clears
 * TooltipManager's current tooltip so the manager and this handler agree on what is open.
 */
using System.Collections;
using DG.Tweening;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Implements ICancelHandler so a cancel input aimed at this object closes the tooltip.
/// </summary>
public class TooltipHandler : MonoBehaviour, ICancelHandler
{
    /// <summary>
    /// Holds the pieces every show and hide path moves: rootContent with its CanvasGroup,
    /// textsContainer and pointer. It must be assigned before any of those paths run.
    /// </summary>
    public TooltipContent tooltipContent;
    Vector2 oriAnchorPosVector2;
    public bool isOpen = false;

    public void Start()
    {
    
    }

    /// <summary>
    /// With adjustPosition true, layout is done by Show. StartCoroutine runs Show at once up to its
    /// only yield, which is at the end, so layout is finished before blocksRaycasts is set below.
    /// With false, the panel is put at the owner's position with no sizing or border checks. Both
    /// paths turn on blocksRaycasts so the panel takes pointer input, and HideTooltip turns it off
    /// again.
    /// </summary>
    public void ShowTooltip(TooltipContentAndVisibilityController owner, bool adjustPosition = true)
    {
        if (adjustPosition)
        {
            StartCoroutine(Show(owner));
        }
        else
        {
            // Alpha stays 0 while the owner fills in the content, so the panel is not seen
            // half-built.
            tooltipContent.rootContent.GetComponent<CanvasGroup>().alpha = 0f;
            tooltipContent.rootContent.SetActive(true);
            transform.localScale = Vector3.one;
            transform.position = owner.transform.position;
            owner.SetupTooltipContentVisual();

            // Shrinks from the current scale, so a scale of 1 becomes 0.8. DOScale then eases it
            // back to 1 over 0.2 seconds, with the OutBack overshoot.
            tooltipContent.transform.localScale *= 0.8f;

            tooltipContent.rootContent.GetComponent<CanvasGroup>().alpha = 1f;
            tooltipContent.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
        }

        tooltipContent.rootContent.GetComponent<CanvasGroup>().blocksRaycasts = true;
    }

    /// <summary>
    /// A null owner yields once and ends without showing anything.
    /// </summary>
    IEnumerator Show(TooltipContentAndVisibilityController selectedOwner)
    {
        if (selectedOwner == null)
        {
            yield  return null;
        }
        else
        {
            //asigna tamaño
            float raycastPaddingTopBot = 0f;
            //if image extra padding , use it
            var imageComponent = selectedOwner.GetComponent<Image>();
            if (imageComponent != null)
            {
                // The image's raycastPadding.y is added to the vertical offsets below, pushing the
                // tooltip past the padded hit area.
                raycastPaddingTopBot = imageComponent.raycastPadding.y;
            }

            selectedOwner.SetupTooltipContentVisual();

            var ownerRectTransform = selectedOwner.GetComponent<RectTransform>();
            var tooltipRectTransform = tooltipContent.rootContent.GetComponent<RectTransform>();
            // The panel takes the owner's visible size: sizeDelta 200x100 at localScale 0.5 gives
            // 100x50.
            tooltipRectTransform.sizeDelta = new Vector2(ownerRectTransform.sizeDelta.x * ownerRectTransform.localScale.x, ownerRectTransform.sizeDelta.y * ownerRectTransform.localScale.y);

            //avoid bigger when set for existing tooltips, maybe because they inst with 1 as scale
            tooltipContent.rootContent.SetActive(true);
            // Forces a layout pass so the new size and the owner's content are reflected in the
            // rects before the visibility checks measure them.
            Canvas.ForceUpdateCanvases();
            transform.localScale = Vector3.one;
            var originalRootContentCg = tooltipContent.rootContent.GetComponent<CanvasGroup>();
            if (originalRootContentCg != null)
            {
                originalRootContentCg.alpha = 0f;
            }

            tooltipContent.rootContent.SetActive(true);
            transform.position = selectedOwner.transform.position;
            var textsContainerRect = tooltipContent.textsContainer;
            // Default spot sits above the owner: owner height 100, scale 1 and padding 0 give
            // container y 115 and pointer y 116.
            textsContainerRect.anchoredPosition = new Vector3(0f, ownerRectTransform.sizeDelta.y * ownerRectTransform.localScale.y + 15f + raycastPaddingTopBot, 1f);

            tooltipContent.pointer.localScale = new Vector3(1f, 1f, 1f);
            textsContainerRect.pivot = new Vector2(0.5f, 0f);
            RectTransform textPointerRectTransform = tooltipContent.pointer.GetComponent<RectTransform>();
            textPointerRectTransform.pivot = new Vector2(0.5f, 0.5f);
            textPointerRectTransform.anchoredPosition = new Vector2(0f, ownerRectTransform.sizeDelta.y * ownerRectTransform.localScale.y + 16f + raycastPaddingTopBot);
            // Pointer rotated -90 for the default above-owner placement; the later branches set
            // their own rotations.
            textPointerRectTransform.localRotation = Quaternion.Euler(0, 0, -90f);

            //now check if it collides with screen borders, if it does then we adjust
            Camera mainCamera = MonoSingleton<TooltipManager>.Instance.tooltipCamera;
            // Fallbacks run only when the default spot is not fully visible from the tooltip
            // camera. Each later step re-checks and works from what the step before it left. Each
            // step is picked by which entries of collisionLines are false.
            if (!textsContainerRect.IsFullyVisibleFrom(mainCamera, out var collisionLines))
            {
                //is abv corners
                if (!collisionLines[1] && !collisionLines[2])
                {
                    //lower it and point it below
                    textsContainerRect.pivot = new Vector2(0.5f, 1f);
                    // With the pivot at the top and y at 0, the container hangs down from the
                    // owner's origin. The pointer is flipped on y and rotated to 90 to match.
                    textsContainerRect.anchoredPosition = new Vector2(textsContainerRect.anchoredPosition.x, 0f);
                    tooltipContent.pointer.localScale = new Vector3(1f, -1f, 1f);
                    textPointerRectTransform.anchoredPosition = new Vector2(13f, 0f);
                    textPointerRectTransform.pivot = new Vector2(0.5f, 1f);
                    textPointerRectTransform.localRotation = Quaternion.Euler(0, 0, 90f);
                }

                //make sure first the lower is solved
                if (!textsContainerRect.IsFullyVisibleFrom(mainCamera, out collisionLines))
                {
                    // Raised placement uses height minus 30: owner height 100 gives container y 70
                    // and pointer y 71, against 115 and 116 by default.
                    if (!collisionLines[0] && !collisionLines[3])
                    {
                        //is below corners, raise it
                        textsContainerRect = tooltipContent.textsContainer;
                        textsContainerRect.anchoredPosition = new Vector3(0f, ownerRectTransform.sizeDelta.y * ownerRectTransform.localScale.y - 30f + raycastPaddingTopBot, 1f);
                        tooltipContent.pointer.localScale = new Vector3(1f, 1f, 1f);
                        textsContainerRect.pivot = new Vector2(0.5f, 0f);
                        textPointerRectTransform = tooltipContent.pointer.GetComponent<RectTransform>();
                        textPointerRectTransform.pivot = new Vector2(0.5f, 0.5f);
                        textPointerRectTransform.anchoredPosition = new Vector2(0f, ownerRectTransform.sizeDelta.y * ownerRectTransform.localScale.y - 29f + raycastPaddingTopBot);
                        textPointerRectTransform.localRotation = Quaternion.Euler(0, 0, -90f);
                    }
                }

                if (!textsContainerRect.IsFullyVisibleFrom(mainCamera, out collisionLines))
                {
                    if (!collisionLines[1] && !collisionLines[2])
                    {
                        //if top part doesnt fit, lower it
                        textsContainerRect = tooltipContent.textsContainer;
                        // Fixed offset to the left of and below the anchor, with the pointer at
                        // (-38, 56) and no rotation.
                        textsContainerRect.anchoredPosition = new Vector3(-252, -80, 1f);
                        tooltipContent.pointer.localScale = new Vector3(1f, 1f, 1f);
                        textsContainerRect.pivot = new Vector2(0.5f, 0f);
                        textPointerRectTransform = tooltipContent.pointer.GetComponent<RectTransform>();
                        textPointerRectTransform.pivot = new Vector2(0.5f, 0.5f);
                        textPointerRectTransform.anchoredPosition = new Vector2(-38, 56);
                        textPointerRectTransform.localRotation = Quaternion.Euler(0, 0, 0f);
                    }
                }

                //if it is outside from x, move it sideways
                if (!textsContainerRect.IsFullyVisibleFrom(mainCamera, out collisionLines))
                {
                    // The sideways nudges change only x and keep the current y. A ±140 shift is
                    // tried first, then re-checked below.
                    if (!collisionLines[0] && !collisionLines[1])
                    {
                        //if texts go outside from left, move it right
                        textsContainerRect.anchoredPosition = new Vector2(140, textsContainerRect.anchoredPosition.y);
                    }
                    else if (!collisionLines[2] && !collisionLines[3])
                    {
                        //if texts go outside from right, move it left
                        textsContainerRect.anchoredPosition = new Vector2(-140, textsContainerRect.anchoredPosition.y);
                    }
                }

                if (!textsContainerRect.IsFullyVisibleFrom(mainCamera, out collisionLines))
                {
                    // Still clipped after the first nudge, so x is pushed further, to ±180.
                    if (!collisionLines[0] && !collisionLines[1])
                    {
                        //if texts go outside from left, move it right
                        textsContainerRect.anchoredPosition = new Vector2(180, textsContainerRect.anchoredPosition.y);
                    }
                    else if (!collisionLines[2] && !collisionLines[3])
                    {
                        //if texts go outside from right, move it left
                        textsContainerRect.anchoredPosition = new Vector2(-180, textsContainerRect.anchoredPosition.y);
                    }
                }

                // An owner layoutPreference of "left" or "right" replaces whatever the fallbacks
                // chose, putting the container 260 units to that side with the pointer rotated 0
                // or 180. Any other value keeps the fallback result. Like the fallbacks, it is
                // applied only when the default spot was clipped.
                if (selectedOwner.layoutPreference != null && selectedOwner.layoutPreference == "left")
                {
                    textsContainerRect = tooltipContent.textsContainer;
                    textsContainerRect.anchoredPosition = new Vector3(-260f, 28, 1f);
                    tooltipContent.pointer.localScale = new Vector3(1f, 1f, 1f);
                    textsContainerRect.pivot = new Vector2(0.5f, 0.5f);
                    textPointerRectTransform = tooltipContent.pointer.GetComponent<RectTransform>();
                    textPointerRectTransform.pivot = new Vector2(0.5f, 0.5f);
                    textPointerRectTransform.anchoredPosition = new Vector2(-48, 32);
                    textPointerRectTransform.localRotation = Quaternion.Euler(0, 0, 0f);
                }
                else if (selectedOwner.layoutPreference != null && selectedOwner.layoutPreference == "right")
                {
                    textsContainerRect = tooltipContent.textsContainer;
                    textsContainerRect.anchoredPosition = new Vector3(260F, 28f, 1f);
                    tooltipContent.pointer.localScale = new Vector3(1f, 1f, 1f);
                    textsContainerRect.pivot = new Vector2(0.5f, 0.5f);
                    textPointerRectTransform = tooltipContent.pointer.GetComponent<RectTransform>();
                    textPointerRectTransform.pivot = new Vector2(0.5f, 0.5f);
                    textPointerRectTransform.anchoredPosition = new Vector2(48, 32);
                    textPointerRectTransform.localRotation = Quaternion.Euler(0, 0, 180f);
                }

                //make sure nut out of screen border at top or bottom
                if (selectedOwner.layoutPreference != null)
                {
                    if (selectedOwner.layoutPreference == "right" || selectedOwner.layoutPreference == "left")
                    {
                        if (!textsContainerRect.IsFullyVisibleFrom(mainCamera, out collisionLines))
                        {
                            if (!collisionLines[1] && !collisionLines[2])
                            {
                                // For the side layouts, when entries 1 and 2 are both false only y
                                // changes, to -18, and x stays on its side.
                                textsContainerRect.anchoredPosition = new Vector3(textsContainerRect.anchoredPosition.x, -18f, 1f);
                            }
                        }
                    }
                }


                // The final pivots, position and pointer scale are stored on the owner. This
                // happens only inside the clipped branch, so a tooltip that fit at its default
                // spot stores nothing.
                selectedOwner.visibleRectTransformPivot = textsContainerRect.pivot;
                selectedOwner.visibleRectTransformAnchoredPosition = textsContainerRect.anchoredPosition;
                
                selectedOwner.visiblePointerRectTransformPivot = textPointerRectTransform.pivot;
                selectedOwner.visiblePointerRectTransformAnchoredPosition = textPointerRectTransform.anchoredPosition;
                selectedOwner.tooltipContentPointerScale = tooltipContent.pointer.localScale;
            }

            //animate
            tooltipContent.rootContent.GetComponent<CanvasGroup>().alpha = 0f;
            // Same pop-in as the direct path: from 80% of the current scale back to 1 with
            // OutBack.
            tooltipContent.transform.localScale *= 0.8f;

            tooltipContent.rootContent.GetComponent<CanvasGroup>().alpha = 1f;
            tooltipContent.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);

            yield return null;
        }
    }


    /// <summary>
    /// Treats the transform's position as the rectangle's centre: rect 100x40 at lossyScale 2
    /// becomes 200x80, and at position (500, 300) the Rect starts at (400, 260).
    /// </summary>
    public static Rect RectTransformToScreenSpace(RectTransform transform) // https://answers.unity.com/questions/1143984/convert-recttransform-to-screen-space-rectangle.html
    {
        Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
        return new Rect((Vector2)transform.position - (size * 0.5f), size);
    }

    /// <summary>
    /// Zero alpha and no raycast blocking make the panel invisible and let clicks pass through
    /// before rootContent is deactivated. The manager's current is cleared here as well.
    /// </summary>
    public void HideTooltip()
    {
        var rootContentCG = tooltipContent.rootContent.GetComponent<CanvasGroup>();
        rootContentCG.alpha = 0f;
        rootContentCG.blocksRaycasts = false;
        tooltipContent.rootContent.SetActive(false);
        MonoSingleton<TooltipManager>.Instance.current = null;
    }

    public void OnCancel(BaseEventData eventData)
    {
        // Marking the event as used keeps other handlers from acting on the same cancel.
        eventData.Use();
        HideTooltip();
        MonoSingleton<TooltipManager>.Instance.current = null;
    }
}
