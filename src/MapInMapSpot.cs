/*
 * Map marker with selected and unselected visuals that asks its manager to deselect other spots
 * when clicked.
 */
using UnityEngine;

public class MapInMapSpot : MonoBehaviour {

    public Transform unselected;
    public Transform selected;

    public MapInMapManager mapInMapManager;
    
    private void Start() {
        selected.gameObject.SetActive(false);
    }

    public void OnClick() {
        if (mapInMapManager != null) {
            mapInMapManager.OnClick(this);
        }
        
        // Swaps only while unselected is showing, so clicking a selected spot keeps it selected.
        if (unselected.gameObject.activeSelf) {
            unselected.gameObject.SetActive(false);
            selected.gameObject.SetActive(true);
        }
    }

    public void UnClickMe() {
        unselected.gameObject.SetActive(true);
        selected.gameObject.SetActive(false);
    }
}
