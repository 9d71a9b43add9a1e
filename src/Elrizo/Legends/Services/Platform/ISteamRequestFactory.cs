namespace Elrizo.Legends.Services.Platform
{
    /// <summary>
    /// Hands out request ids and takes in requests made by other requests, so that the owner's
    /// Update drives them with its own.
    /// </summary>
    public interface ISteamRequestFactory
    {
        int CreateRequestId();
        void AddRequest(IRequest request);
    }
}
