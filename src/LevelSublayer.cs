/*
 * Marks a sublayer, its lock state and its config. Locking and interactivity combine its own flag
 * with the LevelLayer on its direct parent.
 */
using System;
using UnityEngine;

public class LevelSublayer : MonoBehaviour
{
    [ReadOnly] public bool locked = false;
    [NonSerialized] private LevelLayer layer = null;
    [NonSerialized] private Transform lastParent = null;

    public LevelLayer Layer
    {
        get
        {
            if (transform == lastParent && layer != null)
            {
                return layer;
            }

            layer = transform.parent.GetComponent<LevelLayer>();
            return layer;
        }
    }

    /// <summary>
    /// Needs a LevelLayer on the direct parent; otherwise Layer is null and reading locked throws.
    /// </summary>
    public bool IsLockedInHierarchy => locked || Layer.locked;

    public bool IsInteractable => !IsLockedInHierarchy && gameObject.activeInHierarchy;

    [LevelPieceConfigDrawer] public LevelPieceConfig config;
}
