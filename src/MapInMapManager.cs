/*
 * Coordinates MapInMapSpot markers so that clicking one deselects the rest, and keeps a completion
 * callback from Show that Hide runs.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Utils;
using UnityEngine;

public class MapInMapManager : MonoSingleton<MapInMapManager> {
    public List<MapInMapSpot> spotList = new List<MapInMapSpot>();
    public SpriteRenderer background;

    private Action onComplete;

    private void Start() {
        background.color = background.color.WithA(0);
        
        foreach (var spot in spotList) {
            // Gives each listed spot its back-reference; spots missing from spotList never notify
            // the manager.
            spot.mapInMapManager = this;
        }
    }

    public void OnClick(MapInMapSpot mapInMapSpot) {
        foreach (var spot in spotList) {
            if (spot != mapInMapSpot) {
                spot.UnClickMe();
            }
        }
    }
    public void Show(Action onComplete) {
        this.onComplete = onComplete;
    }

    /// <summary>
    /// The callback runs at most once per Show; a second Hide finds it cleared and does nothing.
    /// </summary>
    public void Hide() {
        if (onComplete != null) {
            onComplete();
        }
        
        onComplete = null;
    }
}
