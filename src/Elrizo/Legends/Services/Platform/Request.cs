/*
 * A basic request record. It stores an id, the owning service kind, a tag and an optional
 * callback, stamps its creation time in Unix seconds, and starts as pending. It maps result codes
 * from its service onto a status, which PlatformManager.Update polls to decide between firing
 * OnFinished and timing the request out.
 */
using System;
using Elrizo.Legends.Utils;

namespace Elrizo.Legends.Services.Platform
{
    public class Request : IRequest
    {
        int id;
        long ts;
        ServiceType service;
        string tag;
        RequestStatus status;
        /// <summary>
        /// Set only when UpdateStatus records an error; otherwise it keeps its default value.
        /// </summary>
        RequestError errorCode;
        Action<IRequest> callback;

        public Request(int id, ServiceType srv, string tag, Action<IRequest> f)
        {
            this.id = id;
            service = srv;
            this.tag = tag;
            callback = f;
            ts = Util.UnixEpochNowSeconds();
            status = RequestStatus.PENDING;
        }

        public int GetId()
        {
            return id;
        }
        public RequestStatus GetStatus()
        {
            return status;
        }
        public RequestError GetErrorCode()
        {
            return errorCode;
        }
        public ServiceType GetServiceType()
        {
            return service;
        }
        public string GetTag()
        {
            return tag;
        }
        public long GetTimestamp()
        {
            return ts;
        }
        /// <summary>
        /// Success, pending and none each map to their own status. Every other code becomes ERROR
        /// and is kept in errorCode. PlatformManager treats NONE like a finished request, so NONE
        /// also fires the callback.
        /// </summary>
        public void UpdateStatus(RequestError code)
        {
            if (code == RequestError.KREQ_ERR_NONE)
            {
                status = RequestStatus.NONE;
                return;
            }

            if (code == RequestError.KREQ_ERR_PENDING)
            {
                status = RequestStatus.PENDING;
                return;
            }

            if (code == RequestError.KREQ_ERR_SUCCESS)
            {
                status = RequestStatus.SUCCESS;
                return;
            }

            status = RequestStatus.ERROR;
            errorCode = code;
        }
        /// <summary>
        /// A null callback is allowed and makes this a no-op.
        /// </summary>
        public void OnFinished()
        {
            if (callback != null)
            {
                callback(this);
            }
        }
    }
}
