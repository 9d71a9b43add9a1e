/*
 * Shows build date, version, build number, short hash and a configurable disclaimer on a label
 * that survives scene loads, filled once in Start.
 */
using Elrizo.Legends.Controller.Game;
using TMPro;
using UnityEngine;

public class DisclaimerMessage : MonoBehaviour
{

    [SerializeField] private TextMeshProUGUI text;

    [SerializeField] public string disclaimer;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        var info = (VersionInformation.Load() as VersionInformation);

        text.text = $"{info.ShortDate} - {info.Version} ({info.BuildNumber}) - {info.ShortHash} - {disclaimer}";
    }
}
