using System;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;


namespace GameJoltAPI
{
	/// <summary>
	/// Static, process-wide state: every client reads the same ID, key and credentials.
	/// </summary>
	public class Settings
	{
		//---------------------------------
		//---------Private Fields
		//---------------------------------
		static string _gid, _key, _user, _token;
		static bool _validated;

		//---------------------------------
		//---------Public Properties
		//---------------------------------
		/// <summary>
		/// Used when setting GameID
		/// </summary>
		public static event PropertyChangedEventHandler GameIDChanged;

		/// <summary>
		/// Gets or sets the GameID, this is essential to all transactions with the server.
		/// </summary>
		public static string GameID
		{
			get { return _gid; }
			set
			{
				// Events fire only on an actual change; assigning the same value raises nothing.
				if (_gid != value)
				{
					_gid = value;
					// Every change event in this class passes the current game ID as sender.
					if (GameIDChanged != null)
						GameIDChanged(_gid, new PropertyChangedEventArgs("GameID"));
				}
			}
		}

		/// <summary>
		/// Used when setting GameIDKey
		/// </summary>
		public static event PropertyChangedEventHandler GameKeyChanged;

		/// <summary>
		/// Gets or sets the GameKey
		/// This is used ot sign the server requests to gurantee the privacy of the user and the
		/// seriousness of the request
		/// Keeping the key secret until the client is established within the client is critical,
		/// GameJolt regulates and invalidates GameID's that are blantantly lazy with this.
		/// </summary>
		public static string GameKey
		{
			get { return _key; }
			set
			{
				if (_key != value)
				{
					_key = value;
					if (GameKeyChanged != null)
						GameKeyChanged(_gid, new PropertyChangedEventArgs("GameKey"));
				}
			}
		}

		/// <summary>
		/// Event wrapper for changing username
		/// </summary>
		public static event PropertyChangedEventHandler UsernameChanged;

		/// <summary>
		/// Gets or sets the username of the current user
		/// </summary>
		public static string Username
		{
			get { return _user; }
			set
			{
				if (_user != value)
				{
					_user = value;
					if (UsernameChanged != null)
						UsernameChanged(_gid, new PropertyChangedEventArgs("Username"));
					// A new username voids any earlier authentication; UserValidationChanged fires
					// only if it had been valid.
					if (_validated)
					{
						_validated = false;
						if (UserValidationChanged != null)
							UserValidationChanged(null, new PropertyChangedEventArgs("Validated"));
					}
				}
			}
		}

		/// <summary>
		/// Event wapper for changing the token
		/// </summary>
		public static event PropertyChangedEventHandler TokenChanged;

		/// <summary>
		/// Gets or sets the current Token for the locally set user.
		/// </summary>
		public static string Token
		{
			get { return _token; }
			set
			{
				if (_token != value)
				{
					_token = value;
					if (TokenChanged != null)
						TokenChanged(_gid, new PropertyChangedEventArgs("Token"));
					// Same invalidation as for Username: a new token voids any earlier
					// authentication.
					if (_validated)
					{
						_validated = false;
						if (UserValidationChanged != null)
							UserValidationChanged(null, new PropertyChangedEventArgs("Validated"));
					}
				}
			}
		}

		public static event EventHandler OnValidatedUser;
		public static event PropertyChangedEventHandler UserValidationChanged;

		public static bool Validated { get { return _validated; } }

		/// <summary>
		/// Gets or sets the address every request starts from. It is read as each request is built;
		/// the GAMEJOLT_API_URL environment variable can point it at another server.
		/// </summary>
		public static string APIURL { get; set; } = Environment.GetEnvironmentVariable("GAMEJOLT_API_URL") ?? "https://gamejolt.com/api/game/v1/";

		public static bool AllowAPICalls
		{
			get
			{
				// These are only null checks; an authenticated user is also required.
				return _gid != null && _key != null && Validated;
			}
		}
		/// <summary>
		/// Sets the local user credentials. Then authenticates them at game-jolt. Proper feedback will be given with response from this function and from onAuthSuccess/onAuthFailure
		/// </summary>
		/// <param name="name">the locale users username</param>
		/// <param name="token">the locale users token</param>
		public static void SetUser(String name, String token, bool authenticate = true)
		{
			// Cleared first, so the setters below raise no UserValidationChanged during this call.
			_validated = false;
			Username = name;
			Token = token;
			if (authenticate)
			{
				// The reply arrives asynchronously, so Validated is still false when this method
				// returns.
				var user_fetch = new UserClient();
				user_fetch.OnAuthenticationComplete += EAuthSuccess;
				user_fetch.OnAuthenticationError += EAuthFailure;
				user_fetch.AuthenticateUser();
			}
		}

		/// <summary>
		/// Authentication Success Event, it will be fired if the authentication of a user was successful.
		/// Preceeded by <see cref="SetUser">SetUser</see> and self defined from <see cref="UserClient.AuthenticateUser">AuthenticateUser</see>
		/// </summary>
		static void EAuthSuccess(object sender, EventArgs e)
		{
			_validated = true;
			if (UserValidationChanged != null)
				UserValidationChanged(null, new PropertyChangedEventArgs("Validated"));
			if (OnValidatedUser != null)
				OnValidatedUser(null, new EventArgs());
		}

		/// <summary>
		/// Auth Failure Event, will be fired if the authentication of a user was not successful.
		/// Preceeded by <see cref="SetUser">SetUser</see> and self defined from <see cref="UserClient.AuthenticateUser">AuthenticateUser</see>
		/// </summary>
		static void EAuthFailure(object sender, EventArgs e)
		{
			_validated = false;
		}


		/// <summary>
		/// Constructs a request signiture required for all GameJolt client requests
		/// have to ensure the client is secure within the game as informed above
		/// </summary>
		/// <param name="url">The url that will be signed (<c>with game key of coursre</c>)</param>
		/// <returns>a string literal of the 32 character hexadecimal hash of the url signed with both url and GameKey</returns>
		public static string Signiture(string url)
		{
			MD5 md5 = MD5.Create();
			// The key is appended after the full URL, so url must be exactly the string that is
			// sent, before "&signature=" is added.
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(url + GameKey));

			StringBuilder sb = new StringBuilder();
			// Two lowercase hex digits per byte, keeping leading zeros: the 16 MD5 bytes give 32
			// characters, and byte 10 gives "0a".
			for (int i = 0; i < hash.Length; i++)
				sb.Append(hash[i].ToString("x2"));

			return sb.ToString();
		}
	}
}
