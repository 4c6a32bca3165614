using System;

using System.IO;

using Newtonsoft.Json;

using System.Net;
using System.Timers;

namespace GameJoltAPI
{
	/// <summary>
	/// Client which manages the timing interval for pings to game-jolt
	/// which indicate to others that the user is online
	/// </summary>
	public class SessionClient
	{
		//---------------------------------
		//---------Default Values
		//---------------------------------
		private static string _url_open { get { return Settings.APIURL + "sessions/open/?format=dump"; } }
		private static string _url_ping { get { return Settings.APIURL + "sessions/ping/?format=dump"; } }
		private static string _url_close { get { return Settings.APIURL + "sessions/close/?format=dump"; } }

		/// <summary>
		/// Ping interval on new SessionClients
		/// </summary>
		private static readonly float defaultinterval = 5000;

		//---------------------------------
		//---------Private Fields
		//---------------------------------
		private Timer timer;
		private SessionStatus _status = SessionStatus.Active;
		private bool auto, pingOnSessionChange, closed;
		private float interval;

		//---------------------------------
		//---------Public Fields
		//---------------------------------
		/// <summary>
		/// Gets or sets the status of the session. Can be used to switch players get idled
		/// You switching between these in your game will turn them on/off for players
		/// </summary>
		public SessionStatus Status
		{
			get { return _status; }
			set
			{
				if (_status != value)
				{
					_status = value;
					if (pingOnSessionChange)
						Ping();
				}
			}
		}

		/// <summary>
		/// Gets or sets if the player will auto ping a server. True by default, Client will manage when to ping
		/// without further assitance
		/// </summary>
		public bool AutomaticallyPing { get { return auto; } set { auto = value; } }

		/// <summary>
		/// Gets or sets the auto-pinging Status sync.
		/// On true: If the user status changes, an instant ping will be sent to the game-server.
		/// On false: The server gets pinged in normal waiting intervals
		/// </summary>
		public bool PingOnStatusChange { get { return pingOnSessionChange; } set { pingOnSessionChange = value; } }

		public float Interval
		{
			get { return interval; }
			set
			{
				if (interval != value)
				{
					interval = value;
					timer.Interval = interval;
				}
			}
		}

		/// <summary>
		/// Constructor
		/// Starts an auto ping timer
		/// </summary>
		public SessionClient()
		{
			pingOnSessionChange = false;
			closed = false;
			auto = true;
			interval = defaultinterval;
			timer = new Timer(interval);
			timer.Elapsed += ( object sender, ElapsedEventArgs arg) =>
			{
				if (auto)
					Ping();
			};
			timer.Start();
			Open();
		}

		/// <summary>
		/// Sets the members status and returns the respective older status
		/// </summary>
		/// <param name="ns"></param>
		/// <returns></returns>
		public SessionStatus NewStatus(SessionStatus ns)
		{
			if (ns != _status)
			{
				var sto = Status;
				Status = ns; //Will trigger a ping state if something was changed.
				return sto;
			}

			return _status;
		}

		private void Open()
		{
			closed = false;
			var url = _url_open + "&game_id=" + Settings.GameID + "&username=" + Settings.Username + "&user_token=" + Settings.Token;
			BeginResult(url);
		}

		/// <summary>
		/// Closes the Session
		/// It will be closed server-side if the openest session hasnt pinged for one minute
		/// </summary>
		public void Close()
		{
			closed = true;
			timer.Stop();

			var url = _url_close + "&game_id=" + Settings.GameID + "&username=" + Settings.Username + "&user_token=" + Settings.Token;
			BeginResult(url);
		}

		/// <summary>
		/// Pings the GameJolt server to let it know that this user is currently logged on
		/// into the game and thusly online. Pings need to be done every 30 seconds to indicate that no timeout happened
		/// </summary>
		public void Ping()
		{
			if (closed)
				return;
			var url = _url_ping + "&game_id=" + Settings.GameID + "&username=" + Settings.Username + "&user_token=" + Settings.Token + "&status=" + (_status == SessionStatus.Active ? "active" : "idle");
			//Init
			BeginResult(url);
		}

		private void BeginResult(String url)
		{
#if __IOS__
			return;
#endif
			var x_url = url + "&signature=" + Settings.Signiture(url);
			NetworkAccess.StartConnection();
			var req = (HttpWebRequest)WebRequest.Create(x_url);
			req.Method = "GET";

			req.BeginGetResponse(new AsyncCallback(EndFetchResult), req);
		}

		private void EndFetchResult(IAsyncResult result)
		{
			NetworkAccess.FinishConnection();
			if (result.IsCompleted)
			{
				var request = (HttpWebRequest)result.AsyncState;
				//Ends the request and frees its connection; the reply itself is not used
				NetworkAccess.ReadResponse(request, result);
			}
		}
	}
}
