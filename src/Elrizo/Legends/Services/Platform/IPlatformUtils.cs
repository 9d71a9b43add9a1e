namespace Elrizo.Legends.Services.Platform
{
    /// <summary>
    /// What the game asks of the platform it runs on, apart from the services.
    /// </summary>
    public interface IPlatformUtils
    {
        void Init();
        void Update();
        void Destroy();
        string BuildNumber();
        void OpenAppInStore();
        void RequestReview();
        long UnixEpochNowSeconds();
        float UIScalerFactor();
        string GetApplicationIdentifier();
    }
}
