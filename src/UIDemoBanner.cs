/*
 * Shows the banner content only in demo builds, decided once in Awake.
 */
using Elrizo.Legends.Builds;
using UnityEngine;

public class UIDemoBanner : MonoBehaviour
{
    [SerializeField] private GameObject content;

    private void Awake()
    {
        content.SetActive(BuildFlavors.config.IsDemo());
    }
}
