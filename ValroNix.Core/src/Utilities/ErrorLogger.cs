using System;
using System.Diagnostics;

namespace ValroNix.Core.Utilities
{
    public static class ErrorLogger
    {
        /// <summary>
        /// Writes the error with where it happened to the debug output and the error stream.
        /// </summary>
        public static void ReportError(Exception exception, string fileName, string methodName, string message)
        {
            var text = $"{fileName} {methodName}: {message}: {exception}";
            Debug.WriteLine(text);
            Console.Error.WriteLine(text);
        }
    }
}
