/*
 * Wraps a trophy fetch reply so Json.NET can read its top-level "response" object.
 */
using Newtonsoft.Json;

namespace GameJoltAPI
{
    [JsonObject]
    public class TrophyResult
    {
        [JsonProperty("response")]
        public TrophyResponse Response { get; set; }
    }
}
