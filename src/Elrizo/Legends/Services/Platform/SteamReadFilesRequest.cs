/*
 * Reads several files by starting one SteamReadFileRequest per name, each registered through the
 * factory so the owner updates it. Each child's completion adds one FileData entry. A failed child
 * adds an entry with null fields and epoch 0.0. Once no children are pending, this request reports
 * success, even if some or all files failed.
 */
using System;
using System.Collections.Generic;
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Services.Platform
{
	public class SteamReadFilesRequest : SteamRequest
	{
		public struct FileData
		{
			public string name;
			public string data;
			public string etag;
			public double epoch;
		}

		/// <summary>
		/// Children that have not reported yet; finished ones are removed in OnFinished.
		/// </summary>
		List<IRequest> pendingRequest = new List<IRequest>();
		/// <summary>
		/// Entries are in completion order, not in the order of fileNames.
		/// </summary>
		List<FileData> fileDatas = new List<FileData>();

		public List<FileData> Datas { get { return fileDatas; } }

		public SteamReadFilesRequest(int id, ServiceType srv, string tag, Action<IRequest> f, List<string> fileNames, ISteamRequestFactory requestFactory)
		: base(id, srv, tag, f)
		{
			if (IsReady())
			{
				for (int i = 0; i < fileNames.Count; i++)
				{
					string filename = fileNames[i];
					// Each child takes its own id from the factory and reports to OnFinished.
					SteamReadFileRequest request = new SteamReadFileRequest(requestFactory.CreateRequestId(), srv, tag, OnFinished, filename);
					requestFactory.AddRequest(request);
					pendingRequest.Add(request);
				}
				// With no names there are no children to finish, so success is queued directly.
				if (fileNames.Count == 0)
				{
					UpdateStatusInternal(RequestError.KREQ_ERR_SUCCESS);
				}
			}
		}

		void OnFinished(IRequest request)
		{
			SteamReadFileRequest readFileRequest = request as SteamReadFileRequest;
			pendingRequest.Remove(request);
			if (request.GetStatus() == RequestStatus.SUCCESS)
			{
				fileDatas.Add(new FileData
				{
					name = readFileRequest.Name,
					data = readFileRequest.Data,
					etag = readFileRequest.Etag,
					epoch = readFileRequest.Epoch
				});
			}
			else
			{
				fileDatas.Add(new FileData
				{
					name = readFileRequest.Name,
					data = null,
					etag = null,
					epoch = 0.0
				});
			}

			if (pendingRequest.Count == 0)
			{
				UpdateStatusInternal(RequestError.KREQ_ERR_SUCCESS);
			}
		}

		/// <summary>
		/// Disposes only the children still pending. Finished children stay in the factory's table
		/// until removed there.
		/// </summary>
		override public void Dispose()
		{
			base.Dispose();

			for (int i = 0; i < pendingRequest.Count; i++)
			{
				SteamRequest request = pendingRequest[i] as SteamRequest;
				if (request != null)
				{
					request.Dispose();
				}
			}
			pendingRequest.Clear();
		}
	}
}
