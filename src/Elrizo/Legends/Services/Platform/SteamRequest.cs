/*
 * Base for Steam-backed requests. It defers status changes to the next Update so that a result
 * reached during construction is delivered after the finish callback is registered. It also
 * manages Steam file write batches: a batch that cannot start stores a resume action, and Update
 * retries it. Dispose closes any batch still open.
 */
using System;
using Steamworks;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Services.Platform
{
	public abstract class SteamRequest : Request, IDisposable
	{
		private bool startedWriteBatch;
		private Action writeBatchResumeAction;
		private bool ready;
		/// <summary>
		/// KREQ_ERR_NONE means no deferred status is queued. A later call overwrites an earlier one
		/// queued in the same frame.
		/// </summary>
		private RequestError nextFrameError = RequestError.KREQ_ERR_NONE;

		public SteamRequest(int id, ServiceType srv, string tag, Action<IRequest> f)
		: base(id, srv, tag, f)
		{
			ready = true;
			// PENDING is applied immediately; the unavailable status below waits for the next
			// Update.
			UpdateStatus(RequestError.KREQ_ERR_PENDING);
			if (!SteamManager.Initialized)
			{
				ready = false;
				UpdateStatusInternal(RequestError.KREQ_ERR_SERVICE_UNAVAILABLE);
			}
		}

		protected bool IsReady()
		{
			return ready;
		}

		public virtual void Dispose()
		{
			if (startedWriteBatch)
			{
				startedWriteBatch = false;
				EndFileWriteBatch();
			}
		}

		protected System.Text.Encoding GetEncoding()
		{
			return System.Text.Encoding.UTF8;
		}

		protected string ReadFile(RemoteStorageFileReadAsyncComplete_t pCallback)
		{
			if (pCallback.m_eResult == EResult.k_EResultOK)
			{
				// The buffer is sized to the bytes actually read and decoded as UTF-8.
				byte[] buffer = new byte[pCallback.m_cubRead];
				SteamRemoteStorage.FileReadAsyncComplete(pCallback.m_hFileReadAsync, buffer, pCallback.m_cubRead);

				return GetEncoding().GetString(buffer);
			}
			else
			{
				return null;
			}
		}

		protected string GetEtagFilename(string fileName)
		{
			// The etag for "slot1" would be stored in "slot1_etag".
			return fileName + "_etag";
		}

		virtual public void Update()
		{
			// The resume action is cleared before it is invoked, so a new resume action it stores
			// survives for the next Update.
			if (writeBatchResumeAction != null)
			{
				Action resume = writeBatchResumeAction;
				writeBatchResumeAction = null;
				resume.Invoke();
			}

			// Checked after the resume action, so a status queued during resume is applied in this
			// same Update.
			if (nextFrameError != RequestError.KREQ_ERR_NONE)
			{
				UpdateStatus(nextFrameError);
				nextFrameError = RequestError.KREQ_ERR_NONE;
			}
		}

		//make this call on next update frame, used when constructing the request and want to update the status soon after onFinished was registered so it will be executed
		protected void UpdateStatusInternal(RequestError error)
		{
			nextFrameError = error;
		}

		/// <summary>
		/// On failure the resume action is kept and run on the next Update, which retries the
		/// batch.
		/// </summary>
		protected bool BeginFileWriteBatch(Action resumeAction)
		{
			startedWriteBatch = SteamRemoteStorage.BeginFileWriteBatch();
			if (!startedWriteBatch)
			{
				writeBatchResumeAction = resumeAction;
			}
			return startedWriteBatch;
		}

		protected bool EndFileWriteBatch()
		{
			return SteamRemoteStorage.EndFileWriteBatch();
		}
	}
}
