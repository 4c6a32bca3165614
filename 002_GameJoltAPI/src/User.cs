using Newtonsoft.Json;

namespace GameJoltAPI
{
    [JsonObject]
    public class User
    {
        /// <summary>
        /// The id of the user.
        /// </summary>
        [JsonProperty("id")]
        public string ID { get; set; }

        /// <summary>
        /// The name the user logs in with.
        /// </summary>
        [JsonProperty("username")]
        public string Username { get; set; }

        /// <summary>
        /// The name shown for the user.
        /// </summary>
        [JsonProperty("display_name")]
        public string DisplayName { get; set; }
    }
}
