/*
 * Exception whose RepositoryExceptionType, set by the constructor along with the message, records
 * which kind of repository failure occurred.
 */
using System;

namespace ValroNix.MobileCore.Exceptions
{
    public class RepositoryException : Exception
    {
        public RepositoryExceptionType RepositoryExceptionType { get; set; }

        public RepositoryException(string message, RepositoryExceptionType exceptionType):base(message)
        {
            RepositoryExceptionType = exceptionType;
        }
    }
}
