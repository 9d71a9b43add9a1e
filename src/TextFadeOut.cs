using UnityEngine;

/// <summary>
/// Only holds a text reference; Start and Update do nothing.
/// </summary>
public class TextFadeOut : MonoBehaviour {

    public TMPro.TextMeshProUGUI text;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
