using System;

namespace Torridex.Launcher
{
    /// <summary>
    /// One file of the list: its name relative to the launcher's folder and its SHA-256
    /// </summary>
    public class FileInformation
    {
        public string Name { get; set; }
        public byte[] Hash { get; set; }
    }
}
