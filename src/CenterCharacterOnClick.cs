using System.Collections.Generic;
using UnityEngine;
using Elrizo.Legends.Model.Game;
using Elrizo.Legends.Model.Game.Units;
using Elrizo.Legends.Utils;

public class CenterCharacterOnClick : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Reused across clicks and cleared first, so only the current active unit is framed.
    /// </summary>
    List<Vector3> positions = new List<Vector3>();

    public void OnClick()
    {
        positions.Clear();
        positions.Add(Stage.instance.initiative.ActiveUnit.position);
        CameraBase.Instance.KeepTargetsOnCamera(positions, new CameraWindow(0.5f, 0.5f, 0.5f, 0.5f), CameraBase.Instance.VERY_FAST_SPEED, 0.3f);
    }
}
