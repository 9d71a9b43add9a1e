namespace Elrizo.Legends.Services.Platform
{
    /// <summary>
    /// Key and value pairs sent along with crash reports.
    /// </summary>
    public interface IServiceCrashReport : IService
    {
        string GetMetadata(string key);
        void SetMetadata(string key, string value);
    }
}
