namespace Elrizo.Legends.Services.Platform
{
    /// <summary>
    /// An asynchronous call to a platform service. PlatformManager polls pending requests, calls
    /// OnFinished once a request has left PENDING and drops those pending for too long.
    /// </summary>
    public interface IRequest
    {
        int GetId();
        RequestStatus GetStatus();
        RequestError GetErrorCode();
        ServiceType GetServiceType();
        string GetTag();
        /// <summary>
        /// The creation time in Unix seconds.
        /// </summary>
        long GetTimestamp();
        void UpdateStatus(RequestError code);
        void OnFinished();
    }
}
