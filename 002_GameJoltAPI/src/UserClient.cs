using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

using Newtonsoft.Json;


namespace GameJoltAPI
{
	public class UserEventArgs : EventArgs
	{
		List<User> users;
		public List<User> Users { get { return users; } set { users = value; } }
		public UserEventArgs(List<User> u)
		{
			users = u;
		}
	}
	
	public class UserClient
	{
		//---------------------------------
		//---------Default Values
		//---------------------------------
		private static string _url_fetch { get { return Settings.APIURL + "users/?format=json"; } }
		private static string _url_auth { get { return Settings.APIURL + "users/auth/?format=dump"; } }

		//---------------------------------
		//---------Public Events
		//---------------------------------
		/// <summary>
		/// Called when a multi user fetch is completed
		/// </summary>
		public event UserEventHandler OnFetchComplete;

		/// <summary>
		/// Called when a mulit user fetch is not completed
		/// </summary>
		public event EventHandler OnFetchError;

		/// <summary>
		/// Called when the authentication of a user is completed
		/// </summary>
		public event EventHandler OnAuthenticationComplete;

		/// <summary>
		/// Called when an authentication has failed.
		/// Verify that the Username and Token are accurate and the format of them is correct
		/// </summary>
		public event EventHandler OnAuthenticationError;


		/// <summary>
		/// Requests data from the server and fills in display_name
		/// </summary>
		public void FetchUser()
		{
			var url = _url_fetch + "&game_id=" + Settings.GameID + "&username=" + Settings.Username;
			BeginFetchResult(url);
		}

		/// <summary>
		/// Requests data from the server and fills UserData
		/// for the request
		/// </summary>
		/// <param name="un">
		/// the userame to fetch data on, if null get's the local users data
		/// </param>
		public void FetchUser(string un = null)
		{
			var url = _url_fetch + "&game_id=" + Settings.GameID;
			if (un != null)
				url = url + "&username=" + un;
			else
				url = url + "&username=" + Settings.Username;


			//Init
			BeginFetchResult(url);
		}

		/// <summary>
		/// Requests data from the server and fills UserData
		/// for the request
		/// </summary>
		/// <param name="ids">a list of user_ids to fetch</param>
		public void FetchUsersByID(List<string> ids)
		{
			var ids_str = "";

			//Construct user_ids query seperated by commas
			foreach (string id in ids)
				ids_str += id + ",";
			//remove last comma
			if (ids_str.Length > 0) ids_str = ids_str.Substring(0, ids_str.Count() - 1);

			FetchUserByID(ids_str);
		}

		/// <summary>
		/// Requests data from the server for the given user ids
		/// </summary>
		/// <param name="id">the user_id to fetch data on</param>
		public void FetchUserByID(string id = null)
		{
			var url = _url_fetch + "&game_id=" + Settings.GameID;
			if (id != null)
				url = url + "&user_id=" + id;

			//Init
			BeginFetchResult(url);
		}

		/// <summary>
		/// Tries to authenticate the user against the GameJolt server,
		/// Uses UserName and LocalUserToken
		/// </summary>
		public void AuthenticateUser()
		{
			var url = _url_auth + "&game_id=" + Settings.GameID + "&username=" + Settings.Username + "&user_token=" + Settings.Token;
			//Init
			BeginAuthResult(url);
		}

		/// <summary>
		/// Tries to authenticate the user again the GameJolt server
		/// </summary>
		/// <param name="un">The UserName of the user to authenticate</param>
		/// <param name="token">The Token of the User to authenticate</param>
		public void AuthenticateUser(string un, string token)
		{
			var url = _url_auth + "&game_id=" + Settings.GameID + "&username=" + un + "&user_token=" + token;
			//Init
			BeginAuthResult(url);
		}

		private void BeginFetchResult(String url)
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
				var resString = NetworkAccess.ReadResponse(request, result);
				//A failed request or an unreadable reply leaves res null, which raises OnFetchError
				UserResult res = null;
				try
				{
					if (resString != null) res = JsonConvert.DeserializeObject<UserResult>(resString);
				}
				catch (JsonException) { }
				CallFetchCompleted(res);
			}
		}

		private void CallFetchCompleted(UserResult result)
		{
			if (result != null && result.Response.Success.ToLower()[0] == 't')
			{
				if (OnFetchComplete != null)
					OnFetchComplete(result, new UserEventArgs(result.Response.Users));
			}
			else
			{
				if (OnFetchError != null)
					OnFetchError(result, new EventArgs());
			}
		}

		private void BeginAuthResult(string url)
		{
#if __IOS__
			return;
#endif
			var x_url = url + "&signature=" + Settings.Signiture(url);
			NetworkAccess.StartConnection();
			var req = (HttpWebRequest)WebRequest.Create(x_url);
			req.Method = "GET";
			req.BeginGetResponse(new AsyncCallback(EndAuthResult), req);
		}

		private void EndAuthResult(IAsyncResult result)
		{
			NetworkAccess.FinishConnection();
			if (result.IsCompleted)
			{
				var request = (HttpWebRequest)result.AsyncState;
				//A failed request raises OnAuthenticationError with a null sender
				var resString = NetworkAccess.ReadResponse(request, result);
				if (resString != null && resString.ToLower()[0] == 's')
				{
					if (OnAuthenticationComplete != null)
						OnAuthenticationComplete(resString, new EventArgs());
				}
				else
				{
					if (OnAuthenticationError != null)
						OnAuthenticationError(resString, new EventArgs());
				}
			}
		}
	}

	[JsonObject]
	public class UserResult
	{
		UserResponse resp;

		[JsonProperty("response")]
		public UserResponse Response { get { return resp; } set { resp = value; } }
	}

	[JsonObject]
	public class UserResponse
	{
		string success;
		List<User> users;

		[JsonProperty("success")]
		public string Success { get { return success; } set { success = value; } }

		[JsonProperty("users")]
		public List<User> Users { get { return users; } set {users = value;} }
	}
}
