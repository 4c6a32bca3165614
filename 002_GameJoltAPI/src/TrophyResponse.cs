/*
 * Mirrors the JSON body of a trophy fetch reply: a success flag and the trophy list.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace GameJoltAPI
{
    [JsonObject]
    public class TrophyResponse
    {
        /// <summary>
        /// Kept as text; the fetch client checks only whether its first letter is 't' or 'T'.
        /// </summary>
        [JsonProperty("success")]
        public string Success { get; set; }

        [JsonProperty("trophies")]
        public List<Trophy> Trophies { get; set; }
    }
}
