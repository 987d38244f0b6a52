using System;

namespace ReflectionStudio.Core
{
    public static class PathHelper
    {
        /// <summary>
        /// The folder that the program runs from.
        /// </summary>
        public static string ApplicationPath
        {
            // Path.Combine works with this whether or not it ends in a separator.
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }
    }
}
