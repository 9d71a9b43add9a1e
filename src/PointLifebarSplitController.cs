/*
 * Draws a segmented bar with one Image per point, split into coloured buckets. Refresh resizes the
 * pool of item images to the bucket total, reassigns sprites and bucket membership only when the
 * bucket layout changes, colours each item as enabled or disabled against the current value, and
 * sets the container width. If animation is on, it then flashes the items between the previous and
 * new value. oldValue carries the last value from one Refresh call to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Elrizo.Legends.Utils;
using UnityEngine.UI;
using DG.Tweening;
using Elrizo.Legends.Model.Common;
using Sirenix.OdinInspector;

public class PointLifebarSplitController : MonoBehaviour
{
    public Sprite[] bucketSprites;

    /// <summary>
    /// Parallel state: itemInstances holds one image per point, and configIndices holds, for each
    /// of those images, the index of the bucket it belongs to.
    /// </summary>
    [ReadOnly] private readonly List<Image> itemInstances = new List<Image>();
    [ReadOnly] private readonly List<int> bucketSizes = new List<int>();
    [ReadOnly] private readonly List<int> configIndices = new List<int>();

    public Color[] colorConfigEnabled;

    public Color[] colorConfigDisabled;

    public Image itemPrefab;
    public Image hightlightPrefab;
    public RectTransform itemContainer;
    public RectTransform mainContainer;

    public float minWidth;
    public float maxWidth;

    public int minValue;
    public int maxValue;

    private int oldValue;

    public void Awake()
    {
        // Clones copy the prefab's inactive state, so the templates stay hidden and each clone is
        // switched on explicitly.
        itemPrefab.gameObject.SetActive(false);
        hightlightPrefab.gameObject.SetActive(false);
    }

    public void Refresh(int current, int[] buckets, bool animate=true)
    {
        var total = buckets.Sum();
        // The pool count changes only when the sum changes, and a changed sum means the buckets
        // changed too, so the layout block below always runs after a resize and configIndices
        // stays the same length as the pool.
        if (total != itemInstances.Count)
        {
            if (total > itemInstances.Count)
            {
                var toAdd = total - itemInstances.Count;
                for (var i = 0; i < toAdd; i++)
                {
                    var newInstance = Instantiate(itemPrefab, itemContainer);
                    itemInstances.Add(newInstance);
                    newInstance.gameObject.SetActive(true);
                }
            }
            else if (total < itemInstances.Count)
            {
                // Walks down from the last index to the new total, so each removal takes the
                // current tail.
                for (var i = itemInstances.Count-1; i >= total; i--)
                {
                    var instanceToRemove = itemInstances.RemoveAsBagWithIndex(i);
                    Destroy(instanceToRemove.gameObject);
                }
            }
        }

        // Example: buckets {3,2} give items 0–2 sprite 0 and bucket index 0, and items 3–4 sprite
        // 1 and bucket index 1. bucketSprites and both colour arrays need an entry for every
        // bucket.
        if (!buckets.SequenceEqual(bucketSizes))
        {
            bucketSizes.Clear();
            bucketSizes.AddRange(buckets);

            configIndices.Clear();
            var itemIndex = 0;
            for (var bucketIndex = 0; bucketIndex < bucketSizes.Count; bucketIndex++)
            {
                var bucketSize = bucketSizes[bucketIndex];
                var sprite = bucketSprites[bucketIndex];
                for (var sizeIndex = 0; sizeIndex < bucketSize; sizeIndex++)
                {
                    itemInstances[itemIndex].sprite = sprite;
                    itemIndex++;
                    configIndices.Add(bucketIndex);
                }
            }
        }

        for (int i = 0; i < itemInstances.Count; i++)
        {
            var image = itemInstances[i];
            var colorEnabled = colorConfigEnabled[configIndices[i]];
            var colorDisabled = colorConfigDisabled[configIndices[i]];
            // With 5 items and current 3, items 0–2 are enabled and items 3–4 are disabled. A
            // value of 0 or below disables every item.
            image.color = (i< current) ? colorEnabled : colorDisabled;
        }

        var width = Util.GeneralLerp(minValue,maxValue,minWidth,maxWidth,total);
        // Only the x size changes; the height is kept.
        mainContainer.sizeDelta =  mainContainer.sizeDelta.WithX(width);
        if (animate)
        {
            HightlightChanges(current, oldValue);
        }
        // This is updated even without animation, so the next animated call highlights only the
        // change since this call. On the first call the previous value is 0.
        oldValue = current;  
    }
    
    public void HightlightChanges(int value, int oldValue)
    {
        // Example: old value 5 and new value 2 give start index 2 and amount 3, so items 2, 3 and
        // 4 flash. A rise from 2 to 5 flashes the same items.
        var startIndex = (value < oldValue) ? value : oldValue;

        var amount = Math.Abs(value - oldValue);
        for (int i = 0; i < amount; i++)
        {
            var index = startIndex + i;
            // Indices outside the pool, such as a value above the item count, are skipped.
            if (index>=0 && index < itemInstances.Count)
            {
                var targetImage = itemInstances[index];
                var highlightItem = Instantiate(hightlightPrefab,targetImage.rectTransform);
                // Each flash is parented to its item, fades to transparent over 0.3 with DOTween
                // and destroys itself when the fade ends.
                highlightItem.DOFade(0.0f, 0.3f).OnComplete(delegate() {
                    Destroy(highlightItem.gameObject);
                });
                highlightItem.gameObject.SetActive(true);
            }
        }
    }
}
