namespace Elrizo.Legends.Services.Platform
{
    /// <summary>
    /// A request starts PENDING and ends in SUCCESS or ERROR; NONE is a request that asked for
    /// nothing.
    /// </summary>
    public enum RequestStatus
    {
        NONE,
        PENDING,
        SUCCESS,
        ERROR
    }
}
