/*
 * IsFirstRun returns true on every call; GetFilename gives the fixed name config.cfg.
 */
using System;
using System.IO.IsolatedStorage;

namespace Torridex.Client
{
    public class FirstRunConfig
    {
        private static string GetFilename()
        {
            return String.Format("config.cfg");
        }

        public static bool IsFirstRun()
        {
            return true;
        }
    }
}
