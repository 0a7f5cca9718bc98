// Stand-in for BestHTTP (namespace BestHTTP): a request handed on to System.Net.Http; its callback
// runs on the player loop once the answer is in, as BestHTTP calls back on the main thread.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public enum HTTPRequestStates
	{
		Initial,
		Processing,
		Finished,
		Error
	}

	public class HTTPResponse
	{
		public byte[] Data { get; internal set; }
	}

	public class HTTPRequest
	{
		static readonly List<HTTPRequest> Pending = new List<HTTPRequest>();
		readonly Uri _uri;
		readonly OnRequestFinishedDelegate _callback;
		Task<byte[]> _task;

		public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
		{
			_uri = uri;
			_callback = callback;
		}

		public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);

		public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);

		public HTTPRequestStates State { get; private set; }

		public HTTPRequest Send()
		{
			State = HTTPRequestStates.Processing;
			_task = Fetch();
			if (Pending.Count == 0)
			{
				PlayerLoop.Updated += Poll;
			}
			Pending.Add(this);
			return this;
		}

		async Task<byte[]> Fetch()
		{
			using (var client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = ConnectTimeout }) { Timeout = Timeout })
			{
				return await client.GetByteArrayAsync(_uri).ConfigureAwait(false);
			}
		}

		static void Poll()
		{
			foreach (HTTPRequest request in Pending.FindAll(r => r._task.IsCompleted))
			{
				Pending.Remove(request);
				// GetByteArrayAsync throws on any non-success HTTP status, so this stub ends such
				// a request as Error with a null response, unlike BestHTTP, which finishes it with
				// a response that carries the status code.
				bool ok = request._task.Status == TaskStatus.RanToCompletion;
				request.State = ok ? HTTPRequestStates.Finished : HTTPRequestStates.Error;
				request._callback?.Invoke(request, ok ? new HTTPResponse { Data = request._task.Result } : null);
			}
			if (Pending.Count == 0)
			{
				PlayerLoop.Updated -= Poll;
			}
		}
	}
}
