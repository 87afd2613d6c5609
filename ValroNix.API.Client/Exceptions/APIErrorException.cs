/*
 * An exception with its own message, wrapping the ApiResponseException behind it.
 */
using System;

namespace ValroNix.API.Client
{
    public class APIErrorException : Exception
    {
        public APIErrorException(string message, ApiResponseException innerException) : base(message, innerException)
        {
        }
    }
}
