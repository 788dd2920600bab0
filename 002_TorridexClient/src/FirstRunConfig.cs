using System;
using System.IO.IsolatedStorage;

namespace Torridex.Client
{
    public class FirstRunConfig
    {
        /// <summary>
        /// Returns a fixed file name with no formatting arguments.
        /// </summary>
        private static string GetFilename()
        {
            string filename = String.Format("config.cfg");
            return filename;
        }

        public static bool IsFirstRun()
        {
            // Returns true on every call.
            return true;
        }
    }
}
