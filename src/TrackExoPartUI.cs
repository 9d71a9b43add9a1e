using Elrizo.ExoSkeleton;
using System;
using System.Linq;
using UnityEngine;

public class TrackExoPartUI : MonoBehaviour
{
    public ExoSkeletonData exoData;
    public Transform trackNode;
    public string partName;
    int partIndex;
    CanvasGroup canvasGroup;
    [Range(0, 255)]
    public int partAlpha;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void OnEnable()
    {
        // First throws if no part has partName.
        var part = exoData.parts.First((Part part) => { return part.name == partName; });
        // Convert.ToByte throws outside 0–255; the Range attribute only limits the inspector.
        part.color = new Color32(255, 255, 255, Convert.ToByte(partAlpha));
        partIndex = exoData.parts.IndexOf(part);
    }

    public void LateUpdate()
    {
        if(partAlpha > 0)
            exoData.parts[partIndex].color = new Color32(255, 255, 255, Convert.ToByte(partAlpha));

        var renderOrderIndex = Array.IndexOf(exoData.renderOrder, partIndex);

        float alpha = 0f;

        // A part missing from the render order leaves alpha at 0 and hides the UI.
        if(renderOrderIndex != -1)
        {
            var flash = exoData.matrices[renderOrderIndex];
            // Without per-part alphas the UI shows fully opaque.
            alpha = exoData.alphas != null && exoData.alphas.Count > 0 ? exoData.alphas[renderOrderIndex] : 1;

            var origin = flash.Transform(new Vector2(0f, 0f));
            var x = flash.Transform(new Vector2(1f, 0f));
            var y = flash.Transform(new Vector2(0f, 1f));

            // Scaled by 100, e.g. origin (0.5, 0.2) becomes local position (50, 20).
            var baseTrackPosition = origin * 100f;
            float angle = Vector2Extensions.CCPToAngle(x - origin) * Mathf.Rad2Deg;

            trackNode.localPosition = baseTrackPosition;
            trackNode.localRotation = Quaternion.Euler(0, 0, angle);
            // Scale is the length of each transformed unit axis.
            trackNode.localScale = new Vector3(Vector2.Distance(x, origin), Vector2.Distance(y, origin), 1);
        }

        canvasGroup.alpha = alpha;
    }
}
