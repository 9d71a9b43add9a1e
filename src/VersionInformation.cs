using System;
using UnityEngine;

/// <summary>
/// The version of the running build: the semantic version ("1.2.3"), the build number and the
/// source revision and date it was built from. The build writes them to the text asset
/// Resources/versionInformation as JSON ({"version", "buildNumber", "gitHash", "buildDate"});
/// without that asset the version reads 0.0.0, build 0.
/// </summary>
[Serializable]
public class VersionInformation
{
    private const string RESOURCES_PATH = "versionInformation";

    private static VersionInformation loaded;

    public string version = "0.0.0";
    public string buildNumber = "0";
    public string gitHash = "";
    /// <summary>
    /// ISO 8601, e.g. "2024-05-17T10:42:00Z".
    /// </summary>
    public string buildDate = "";

    /// <summary>
    /// Read once and kept for the rest of the run.
    /// </summary>
    public static VersionInformation Load()
    {
        if (loaded == null)
        {
            TextAsset textAsset = Resources.Load<TextAsset>(RESOURCES_PATH);
            if (textAsset != null)
            {
                loaded = JsonUtility.FromJson<VersionInformation>(textAsset.text);
            }
            else
            {
                Debug.LogWarning("VersionInformation: no version asset, using 0.0.0");
                loaded = new VersionInformation();
            }
        }
        return loaded;
    }

    public string Version => version;

    public string BuildNumber => buildNumber;

    /// <summary>
    /// Version, build number and short hash, e.g. "1.2.3 (45) 0a1b2c3".
    /// </summary>
    public string FullVersion => $"{Version} ({BuildNumber}) {ShortHash}".TrimEnd();

    /// <summary>
    /// The first seven characters of the revision hash.
    /// </summary>
    public string ShortHash => gitHash.Length > 7 ? gitHash.Substring(0, 7) : gitHash;

    /// <summary>
    /// The build day as yyyy-MM-dd, or the stored text as it is when it is not a date.
    /// </summary>
    public string ShortDate
    {
        get
        {
            DateTime date;
            if (DateTime.TryParse(buildDate, System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.AdjustToUniversal, out date))
            {
                return date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            }
            return buildDate;
        }
    }
}
