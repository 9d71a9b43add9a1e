/*
 * Inspector tool for map node visuals: it gathers every MapNodeVisual in the scene and, from
 * context-menu entries, reveals them all or sets them to the same state.
 */
using UnityEngine;
using Elrizo.Legends.View.Map.Visuals;

public class MapVisualSetupController : MonoBehaviour
{
    MapNodeVisual[] visuals;

    public string customState;
    public void Awake()
    {
        // The lookup runs once, so visuals created after Awake are not affected by the menu
        // actions.
        this.visuals = GameObject.FindObjectsOfType<MapNodeVisual>();
    }

    [ContextMenu("RevealAll")]
    public void Reveal()
    {
        foreach (var visual in visuals)
        {
            visual.Reveal();
        }
    }
    
    [ContextMenu("SetDefaultState")]
    public void SetDefaultState()
    {
        foreach (var visual in visuals)
        {
            visual.SetState("default");
        }
    } 
    
    [ContextMenu("SetSolvedState")]
    public void SetSolvedState()
    {
        foreach (var visual in visuals)
        {
            visual.SetState("solved");
        }
    }
    
    /// <summary>
    /// Applies whatever string is typed into the customState field to every collected visual.
    /// </summary>
    [ContextMenu("SetCustomState")]
    public void SetCustomState()
    {
        foreach (var visual in visuals)
        {
            visual.SetState(this.customState);
        }
    }
    
    void Start()
    {
        
    }

    
    void Update()
    {
        
    }
}
