/*
 * Holds an EncounterTemplate reference; it also runs in edit mode.
 */
using Elrizo.Legends.View;
using UnityEngine;

[ExecuteInEditMode]
public class FXTestbedBackgroundManager : MonoBehaviour
{
    public EncounterTemplate encounterPrefab;
}
