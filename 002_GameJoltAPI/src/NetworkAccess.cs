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
	}
}
