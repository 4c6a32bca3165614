/*
 * Holds one string value, which Json.NET reads and writes under the JSON key "string".
 */
using Newtonsoft.Json;


namespace GameJoltAPI.RoamingStorage
{
	class RoamingStorageString : IRoamingStorageData
	{
		string _data;

		[JsonProperty("string")]
		public string Data { get { return _data; } set { _data = value; } }
	}
}
