using System;

namespace ValroNix.API.Client.Exceptions
{
    /// <summary>
    /// The account signed in but may not use the app.
    /// </summary>
    public class AccountAccessException : Exception
    {
        public AccountAccessException(string message) : base(message)
        {
        }
    }
}
