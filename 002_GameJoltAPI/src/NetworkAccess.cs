using System;
using System.IO;
using System.Net;
using System.Threading;

namespace GameJoltAPI
{
	/// <summary>
	/// Lets one request be in flight at a time, so the asynchronous requests don't race each other.
	/// StartConnection waits until the request before it has called FinishConnection.
	/// </summary>
	public static class NetworkAccess
	{
		static SemaphoreSlim _connection = new SemaphoreSlim(1, 1);

		public static void StartConnection()
		{
			_connection.Wait();
		}

		public static void FinishConnection()
		{
			_connection.Release();
		}

		/// <summary>
		/// Ends the request and returns its reply's text, or null when the request or the reading
		/// failed. The response is closed either way.
		/// </summary>
		public static string ReadResponse(HttpWebRequest request, IAsyncResult result)
		{
			try
			{
				using (WebResponse response = request.EndGetResponse(result))
				using (StreamReader reader = new StreamReader(response.GetResponseStream()))
					return reader.ReadToEnd();
			}
			catch (Exception e) when (e is WebException || e is IOException)
			{
				return null;
			}
		}
	}
}
