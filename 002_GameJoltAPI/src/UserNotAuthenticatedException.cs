using System;

namespace GameJoltAPI
{
    /// <summary>
    /// Raised when the current user is not authenticated, and an attempt is made to use certain methods in the API.
    /// For example, you cannot check if a user id exists unless the user has been authenticated first.
    /// </summary>
    public class UserNotAuthenticatedException : Exception 
    {
        /// <summary>
        /// Returns the same fixed text however the exception was created.
        /// </summary>
        public override string Message { get { return "You must Authenticate the current user before you use other methods of the API.\n\nIf you need help authenticating your users, please consult the CodePlex site at: https://trophyhelp.example/"; } }
    }
}
