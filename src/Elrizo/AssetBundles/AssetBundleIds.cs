namespace Elrizo.AssetBundles
{
    /// <summary>
    /// Names of the asset bundles that more than one place loads by name.
    /// </summary>
    public static class AssetBundleIds
    {
        public const string IMAGES = "images";
        public const string SOUNDS = "sounds";
    }
}
