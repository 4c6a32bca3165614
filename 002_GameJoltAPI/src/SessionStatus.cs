/*
 * Defines the two session states, Active and Idle, as a public enum.
 */
namespace GameJoltAPI
{
    #region Enums
    public enum SessionStatus
    {
        Active, Idle
    }
    #endregion
}
