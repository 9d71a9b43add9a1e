/*
 * Reads one save file and its companion etag file from Steam Remote Storage with two concurrent
 * async reads. The request succeeds once both reads have returned text. If either read fails,
 * every pending read is cancelled and the request fails. If either file is missing, the request
 * still succeeds with null data and etag and an epoch of 0, so a slot with no cloud history is not
 * treated as an error.
 */
using System;
using Steamworks;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Services.Platform
{
	public class SteamReadFileRequest : SteamRequest
	{
		CallResult<RemoteStorageFileReadAsyncComplete_t> callResult;
		CallResult<RemoteStorageFileReadAsyncComplete_t> etagCallResult;
		string fileName;
		string fileData;
		string fileEtag;
		/// <summary>
		/// The file's Steam timestamp, taken when the reads start. It stays 0 when the read is not
		/// started.
		/// </summary>
		double epoch;

		public string Name { get { return fileName; } }
		public string Data { get { return fileData; } }
		public string Etag { get { return fileEtag; } }
		public double Epoch { get { return epoch; } }

		public SteamReadFileRequest(int id, ServiceType srv, string tag, Action<IRequest> f, string fileName)
		: base(id, srv, tag, f)
		{
			this.fileName = fileName;

			// When not ready, the base constructor has already queued SERVICE_UNAVAILABLE.
			if (IsReady())
			{
				string etagFilename = GetEtagFilename(this.fileName);
				if (SteamRemoteStorage.FileExists(this.fileName) && SteamRemoteStorage.FileExists(etagFilename))
				{
					uint fileSize = (uint)SteamRemoteStorage.GetFileSize(this.fileName);
					SteamAPICall_t handle = SteamRemoteStorage.FileReadAsync(this.fileName, 0, fileSize);
					if (handle != SteamAPICall_t.Invalid)
					{
						callResult = CallResult<RemoteStorageFileReadAsyncComplete_t>.Create(OnFileRead);
						callResult.Set(handle);
						// The timestamp is taken only once the data read is under way.
						epoch = SteamRemoteStorage.GetFileTimestamp(this.fileName);

						fileSize = (uint)SteamRemoteStorage.GetFileSize(etagFilename);
						handle = SteamRemoteStorage.FileReadAsync(etagFilename, 0, fileSize);
						if (handle != SteamAPICall_t.Invalid)
						{
							etagCallResult = CallResult<RemoteStorageFileReadAsyncComplete_t>.Create(OnTagRead);
							etagCallResult.Set(handle);
						}
						else
						{
							// The data read started here is still pending and will still call
							// OnFileRead, but it can no longer complete the request because the
							// etag stays null.
							UpdateStatusInternal(RequestError.KREQ_ERR_CLOUD_LOAD_FAIL);
						}
					}
					else
					{
						UpdateStatusInternal(RequestError.KREQ_ERR_CLOUD_LOAD_FAIL);
					}
				}
				else
				{
					//no history in steam, not and error
					UpdateStatusInternal(RequestError.KREQ_ERR_SUCCESS);
				}
			}
		}

		/// <summary>
		/// Success is judged by the callback's result code inside ReadFile. An empty file decodes
		/// to an empty string, not null, so it still counts as read.
		/// </summary>
		void OnFileRead(RemoteStorageFileReadAsyncComplete_t pCallback, bool bIOFailure)
		{
			fileData = ReadFile(pCallback);

			if (fileData != null)
			{
				CheckEnd();
			}
			else
			{
				Dispose();
				UpdateStatusInternal(RequestError.KREQ_ERR_CLOUD_LOAD_FAIL);
			}
		}

		void OnTagRead(RemoteStorageFileReadAsyncComplete_t pCallback, bool bIOFailure)
		{
			fileEtag = ReadFile(pCallback);

			if (fileEtag != null)
			{
				CheckEnd();
			}
			else
			{
				Dispose();
				UpdateStatusInternal(RequestError.KREQ_ERR_CLOUD_LOAD_FAIL);
			}
		}

		/// <summary>
		/// Whichever read finishes second triggers success; the first one finds the other field
		/// still null.
		/// </summary>
		void CheckEnd()
		{
			if (fileData != null && fileEtag != null)
			{
				UpdateStatusInternal(RequestError.KREQ_ERR_SUCCESS);
			}
		}

		/// <summary>
		/// Cancels and releases both call results so their handlers won't fire after disposal.
		/// </summary>
		override public void Dispose()
		{
			base.Dispose();

			if (callResult != null)
			{
				callResult.Cancel();
				callResult.Dispose();
				callResult = null;
			}

			if (etagCallResult != null)
			{
				etagCallResult.Cancel();
				etagCallResult.Dispose();
				etagCallResult = null;
			}
		}
	}
}
