using System;

using Newtonsoft.Json;

namespace GameJoltAPI
{
    [JsonObject]
    public class Trophy
    {
        #region Properties

        /// <summary>
        /// The id of the trophy.
        /// This is assigned on a website level and is not editible.
        /// </summary>
        [JsonProperty("id")]
        public string ID { get; set; }

        /// <summary>
        /// The title of the trophy.
        /// This is set in More->Trophies
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// The description of the trophy.
        /// This is seen on the website only in the trophies page, and within the game itself in the notification.
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Kept as the raw string the service sends.
        /// </summary>
        [JsonProperty("difficulty")]
        public string DifficultyString { get; set; }

        /// <summary>
        /// The url of the external image of the trohpy. The format of this variable will be: ##x##.
        /// Should output as a 64x64 image. Can be displayed by developer.
        /// </summary>
        [JsonProperty("image_url")]
        public string ImageURL { get; set; }

        /// <summary>
        /// If set to true, then the image should be colored. false, then display in black and white
        /// </summary>
        [JsonProperty("achieved")]
        public string AchievedString { get; set; }

        /// <summary>
        /// True when AchievedString starts with 't' or 'T'. Any other non-empty value means not
        /// achieved.
        /// </summary>
        public bool Achieved { get { return (AchievedString.ToLower()[0] == 't'); } }

        #endregion

        #region Methods

        /// <summary>
        /// Sends a request only for a trophy not yet achieved. The outcome arrives through the
        /// client's achievement events, and Achieved is not changed here.
        /// </summary>
        public void Achieve(TrophyClient tc)
        {
            if (!Achieved)
            {
                tc.AchieveTrophy(ID);
            }
        }

        #endregion
    }
}
