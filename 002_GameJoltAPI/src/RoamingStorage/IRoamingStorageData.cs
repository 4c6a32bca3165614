namespace GameJoltAPI.RoamingStorage
{
	/// <summary>
	/// Marks the data kinds kept in roaming storage.
	/// </summary>
	interface IRoamingStorageData
	{
	}
}
