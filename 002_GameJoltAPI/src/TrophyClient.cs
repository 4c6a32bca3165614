using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using Newtonsoft;
using Newtonsoft.Json;

namespace GameJoltAPI
{
    public delegate void TrophyEventHandler(object sender, TrophyEventArgs e);

    /// <summary>
    /// A client that allows you to connect to the GameJolt Trophy System
    /// It uses https to send a url to the gamejolt servers.
    /// </summary>
    public class TrophyClient
    {
        /// <summary>
        /// The fetch endpoint asks for a JSON reply, which EndFetchResult deserializes into a
        /// TrophyResult.
        /// </summary>
        private static string _url_fetch { get { return Settings.APIURL + "trophies/?format=json"; } }
        /// <summary>
        /// The award endpoint asks for the dump format, so EndAchievedResult reads only the reply's
        /// first character instead of parsing JSON.
        /// </summary>
        private static string _url_achieve { get { return Settings.APIURL + "trophies/add-achieved/?format=dump"; } }

        #region Events

        /// <summary>
        /// Raised with the parsed TrophyResult as sender and its trophy list in the event args.
        /// </summary>
        public event TrophyEventHandler OnFetchComplete;
        /// <summary>
        /// Also raised when the request fails or the reply deserializes to null, in which case the
        /// sender is null.
        /// </summary>
        public event EventHandler OnFetchError;

        /// <summary>
        /// For both achievement events the sender is the raw reply text, or null when the request
        /// fails.
        /// </summary>
        public event EventHandler OnAchievementComplete;
        public event EventHandler OnAchievementError;

        #endregion

        #region "Public API"

        /// <summary>
        /// Fetches the given trophies for the current user.
        /// </summary>
        /// <param name="tid">The ids of the trophies to fetch. If null, all trophies are fetched.</param>
        public void FetchTrophies(List<string> tid)
        {
            // Joins the ids with commas, so ["1","2"] gives "1,2". An empty list leaves ids null,
            // which fetches all trophies just like passing null.
            string ids = null;

            if (tid != null)
            {
                foreach (string id in tid)
                    ids = ids + id + ",";

                // Drops the trailing comma the loop adds after the last id.
                if (ids != null) ids = ids.Substring(0, ids.Count() - 1);
            }

            // The achieved filter is left unset here, so achieved and unachieved trophies both
            // come back.
            FetchTrophies(null, ids);
        }
        /// <summary>
        /// Fetches the trophies form the current user, with the option to sort based on achieved or not, or just to fetch one
        /// </summary>
        /// <param name="achieved">(Optional) If equal to true, any trophies not achieved are not fetched.</param>
        /// <param name="tid">(Optional) The id of the trophy to fetch. This is best used with the OnFetechedCompleted method.</param>
        public void FetchTrophies(bool? achieved = null, string tid = null)
        {
            string url = _url_fetch;

            // Values are appended as they are, with no escaping, so they must already be safe to
            // put in a URL.
            url += "&game_id=" + Settings.GameID;
            url += "&username=" + Settings.Username;
            url += "&user_token=" + Settings.Token;

            // Only a non-null value adds the filter. Null returns trophies whether achieved or
            // not.
            if (achieved != null) url += "&achieved=" + (achieved == true ? "true" : "false");
            if (tid != null) url += "&trophy_id=" + tid;

            BeginFetchResult(url);
        }

        /// <summary>
        /// Trys to award a trophy to the current user.
        /// </summary>
        /// <param name="trophy"></param>
        public void AchieveTrophy(string trophy)
        {
            string url = _url_achieve;

            url += "&game_id=" + Settings.GameID;
            url += "&username=" + Settings.Username;
            url += "&user_token=" + Settings.Token;
            url += "&trophy_id=" + trophy;

            BeginAchievedResult(url);
        }

        #endregion

        #region Networking

        private void BeginFetchResult(string url)
        {
            // The signature covers the URL as built so far, so every parameter has to be added
            // before this line.
            string _url = url + "&signature=" + Settings.Signiture(url);
            // appears to be an async method, so I'm using a custom NetworkAccess implementation to prevent 
            // race conditions. In practice, users will want to override this implementation with their engine's
            // networking implementation.

            NetworkAccess.StartConnection();
            WebRequest request = HttpWebRequest.Create(_url);
            request.Method = "GET";

            // The request is passed as the async state so the callback can call EndGetResponse on
            // it.
            request.BeginGetResponse(new AsyncCallback(EndFetchResult), request);
        }

        private void EndFetchResult(IAsyncResult result)
        {
            // Called first so every StartConnection is matched, even when reading or parsing the
            // reply throws.
            NetworkAccess.FinishConnection();
            // Get the http stream get its output.
            if (result.IsCompleted)
            {
                HttpWebRequest req = result.AsyncState as HttpWebRequest;

                string httpresult = NetworkAccess.ReadResponse(req, result);

                // Deserialize the Results
                // A failed request or an unreadable reply leaves tr null, which raises OnFetchError.
                TrophyResult tr = null;
                try
                {
                    if (httpresult != null) tr = JsonConvert.DeserializeObject<TrophyResult>(httpresult);
                }
                catch (JsonException) { }

                CallFetchCompleted(tr);
            }
        }

        private void CallFetchCompleted(TrophyResult result)
        {
            // Success comes as a string, and any value starting with 't' or 'T' counts as success.
            if (result != null && result.Response.Success.ToLower()[0] == 't')
            {

                if (OnFetchComplete != null)
                    OnFetchComplete(result, new TrophyEventArgs(result.Response.Trophies));
            }
            else
            {
                if (OnFetchError != null)
                    OnFetchError(result, new EventArgs());
            }
        }

        private void BeginAchievedResult(string url)
        {
            string _url = url + "&signature=" + Settings.Signiture(url);

            NetworkAccess.StartConnection();
            WebRequest request = HttpWebRequest.Create(_url);
            request.Method = "GET";

            request.BeginGetResponse(new AsyncCallback(EndAchievedResult), request);
        }

        private void EndAchievedResult(IAsyncResult result)
        {
            NetworkAccess.FinishConnection();
            // A result that is not completed raises no event at all.
            if (result.IsCompleted)
            {
                HttpWebRequest req = result.AsyncState as HttpWebRequest;

                string httpresult = NetworkAccess.ReadResponse(req, result);


                // A reply starting with 's' or 'S' counts as success, and anything else, or a failed
                // request, raises the error event.
                if (httpresult != null && httpresult.ToLower()[0] == 's')
                {
                    if (OnAchievementComplete != null)
                        OnAchievementComplete(httpresult, new EventArgs());
                }
                else
                {
                    if (OnAchievementError != null)
                        OnAchievementError(httpresult, new EventArgs());
                }

            }
        }

        #endregion
    }
}
