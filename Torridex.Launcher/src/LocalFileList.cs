using System;
using System.Collections.Generic;

namespace Torridex.Launcher
{
    /// <summary>
    /// The file list written by /create and /list (LocalFileList.xml) and read by the update
    /// </summary>
    public class LocalFileList
    {
        public string Version { get; set; }
        public FileInformation LauncherInformation { get; set; }
        public List<FileInformation> Informations { get; set; }
    }
}
