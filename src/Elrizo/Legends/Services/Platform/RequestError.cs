namespace Elrizo.Legends.Services.Platform
{
    /// <summary>
    /// The codes a request reports through UpdateStatus. NONE, PENDING and SUCCESS only set the
    /// status; every other code marks the request as failed and is kept as its error code. The
    /// prefixes name the service: ACH achievements, CLOUD cloud saves, LB leaderboards. The dummy
    /// services report a finished request as 0 and a waiting one as 1.
    /// </summary>
    public enum RequestError
    {
        KREQ_ERR_SUCCESS,
        KREQ_ERR_PENDING,
        KREQ_ERR_NONE,
        KREQ_ERR_SERVICE_UNAVAILABLE,
        KREQ_ERR_ACH_LOAD,
        KREQ_ERR_ACH_NOT_AUTHENTICATED,
        KREQ_ERR_CLOUD_LOAD_FAIL,
        KREQ_ERR_CLOUD_SAVE_FAIL,
        KREQ_ERR_CLOUD_DELETE_FAIL,
        KREQ_ERR_CLOUD_REMOTE_CHANGED,
        KREQ_ERR_LB_INFO,
        KREQ_ERR_LB_INFO_OS_UPGRADE_NEEDED,
        KREQ_ERR_LB_SCORE_INFO_ERROR,
        KREQ_ERR_LB_SCORE_SEND_ERROR
    }
}
