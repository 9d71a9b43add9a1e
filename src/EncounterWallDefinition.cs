/*
 * Holds wall object data, but Initialize always throws, so any caller that initializes a wall
 * fails there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EncounterWallDefinition : MonoBehaviour
{
    public List<TemplateObjectData> objectDatas;

	// Use this for initialization
	void Start ()
    {
	}

    public void Initialize(Vector2 gridPos)
    {
        throw new System.Exception("The wall definition is currently being deprecated");
    }
}
