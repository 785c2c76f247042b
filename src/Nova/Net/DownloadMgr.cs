using System;
using System.Collections.Generic;
using BestHTTP;

namespace Nova.Net
{
	/// <summary>
	/// Why a download failed: the HTTP status, or the request state when no reply came.
	/// </summary>
	public class DownloadException : Exception
	{
		public DownloadException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// status 0: result holds the file; -2: the download failed, see error.
	/// </summary>
	public class DownloadStatus
	{
		public int 					status;
		public byte[] 				result;
		public DownloadException 	error;
	}

	/// <summary>
	/// Downloads files from baseUrl + "/" + file with BestHTTP; the callbacks run on the frame loop.
	/// Progress is reported once, at 1, when the file is in.
	/// </summary>
	public class DownloadMgr
	{
		private Dictionary<string, float> _progress = new Dictionary<string, float>();

		public void Download(string file, string baseUrl, Action<string, DownloadStatus> onFinish, Action<string, float> onProgress)
		{
			_progress[file] = 0;
			HTTPRequest request = new HTTPRequest(new Uri(baseUrl + "/" + file), (req, resp) =>
			{
				DownloadStatus st = new DownloadStatus();
				if (req.State == HTTPRequestStates.Finished && resp.IsSuccess)
				{
					_progress[file] = 1;
					if (onProgress != null)
					{
						onProgress(file, 1);
					}
					st.result = resp.Data;
				}
				else
				{
					st.status = -2;
					st.error = new DownloadException(req.State == HTTPRequestStates.Finished ? "HTTP " + resp.StatusCode + " " + resp.Message : req.State + " " + req.Exception);
				}
				onFinish(file, st);
			});
			request.Send();
		}

		public float GetProgress(string file)
		{
			float progress;
			return _progress.TryGetValue(file, out progress) ? progress : 0;
		}
	}
}
