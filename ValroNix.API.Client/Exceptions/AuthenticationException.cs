using System;

namespace ValroNix.API.Client.Exceptions
{
    /// <summary>
    /// The server refused the credentials (HTTP 401).
    /// </summary>
    public class AuthenticationException : Exception
    {
        public AuthenticationException(string message) : base(message)
        {
        }
    }
}
