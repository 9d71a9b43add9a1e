/*
 * Marker with no behaviour; ComicController flips objects carrying it.
 */
using UnityEngine;
using Elrizo.Legends;
using Elrizo.Localization;

public class MirrorIfThisComponentPresent : MonoBehaviour
{
    private void Start()
    {
    }
}
