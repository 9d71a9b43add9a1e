/*
 * Spawns a grid of unit prefabs, each with an outline child, and lets the arrow keys step every
 * spawned unit through its animation list. Start builds the grid once. Update recolors every
 * outline in the scene each frame and handles the keys. RecreateUnitsWithOutline destroys the
 * previous instances before spawning new ones, so it can be run again from the context menu.
 */
using System.Collections.Generic;
using Elrizo.ExoSkeleton;
using UnityEngine;

public class OutlineTestManager : MonoBehaviour
{
    public GameObject outlinePrefab;
    private List<GameObject> unitInstances = new List<GameObject>();
    public List<GameObject> unitsPrefabs;
    public Vector3 globalOffset;
    public Vector2 perUnitOffset;
    public Color color = Color.red;
    
    public void Start() {
        RecreateUnitsWithOutline();
    }

    public void Update()
    {
        // Runs every frame, so a change to color in the Inspector shows at once on every outline
        // in the scene, not only on those spawned here.
        var exoskeletons = FindObjectsOfType<ExoSkeletonOutline>();

        foreach (var exoSkeletonOutline in exoskeletons)
        {
            exoSkeletonOutline.Color = color;
        }

        if (Input.GetKeyUp(KeyCode.LeftArrow))
        {
            foreach (var unit in unitInstances)
            {
                var animator = unit.GetComponent<ExoSkeletonAnimator>();
                var count = animator.data.asset.animations.Length;
                // Steps back with wraparound: with 4 animations and AnimationId 0, idx becomes -1,
                // then 3, so the last animation plays.
                var idx = animator.AnimationId - 1;
                if (idx < 0)
                {
                    idx += count;
                }

                idx %= count;
                animator.Play(animator.data.asset.animations[idx].name, true);
            }
        }
        
        if (Input.GetKeyUp(KeyCode.RightArrow))
        {
            foreach (var unit in unitInstances)
            {
                var animator = unit.GetComponent<ExoSkeletonAnimator>();
                var count = animator.data.asset.animations.Length;
                // Steps forward with wraparound: with 4 animations and AnimationId 3, idx 4
                // becomes 0.
                var idx = animator.AnimationId + 1;
                idx %= count;
                animator.Play(animator.data.asset.animations[idx].name, true);
            }
        }
    }

    public int columns;
    [ContextMenu("Recreate")]
    public void RecreateUnitsWithOutline()
    {
        foreach (var exoSkeleton in unitInstances)
        {
            Destroy(exoSkeleton.gameObject);
        }

        unitInstances = new List<GameObject>();
        for (int i = 0; i < unitsPrefabs.Count; i++)
        {
            var unitPrefab = unitsPrefabs[i];

            // Lays units out row by row. With columns 3, unit 4 lands in column 1, row 1, offset
            // by (perUnitOffset.x, perUnitOffset.y) from globalOffset plus 1 on z. Columns must be
            // above zero for the division and modulo.
            var position = globalOffset + new Vector3(perUnitOffset.x * (i% columns), perUnitOffset.y * (i/columns), 1);
            var exoSkeleton = Instantiate(unitPrefab, position, Quaternion.identity);
            exoSkeleton.transform.position = position;
            
            unitInstances.Add(exoSkeleton);
            var par = Instantiate(outlinePrefab, new Vector3(0,0,2), Quaternion.identity);

            // With worldPositionStays false, the (0,0,2) spawn position becomes the outline's
            // local offset from its unit.
            par.transform.SetParent(exoSkeleton.transform, false);

            var outlineData = par.GetComponent<ExoSkeletonData>();
            var ssd = exoSkeleton.GetComponent<ExoSkeletonData>();
            // The outline shares the unit's asset and gets a reference to the unit's own data
            // component.
            outlineData.asset = ssd.asset;

            var outline = par.GetComponent<ExoSkeletonOutline>();
            outline.referenceExoSkeletonData = ssd;
            par.SetActive(true);
            // Update overwrites this with the color field on the next frame.
            outline.Color = Color.red;
        }
    }
}
