/*
 * Writes the exception's message, then the given text, to standard error.
 */
using System;

namespace ReflectionStudio.Core.Events
{
    public static class Tracer
    {
        public static void Error(string message, Exception ex)
        {
            Console.Error.WriteLine("ERROR " + ex.Message + Environment.NewLine + message);
        }
    }
}
