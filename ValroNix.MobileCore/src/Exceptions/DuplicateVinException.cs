/*
 * Exception that carries the duplicated VIN in DuplicatedVin; each of the three constructors sets
 * it, either alone or with a message and an inner exception.
 */
using System;
namespace ValroNix.MobileCore.Exceptions
{
    public class DuplicateVinException : Exception
    {
        public string DuplicatedVin { get; private set; }

        public DuplicateVinException(string duplicatedVin)
        {
            DuplicatedVin = duplicatedVin;
        }

        public DuplicateVinException(string duplicatedVin, string message) : base(message)
        {
            DuplicatedVin = duplicatedVin;
        }

        public DuplicateVinException(string duplicatedVin, string message, Exception innerException) : base(message, innerException)
        {
            DuplicatedVin = duplicatedVin;
        }
    }
}
