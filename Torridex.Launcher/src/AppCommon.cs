/*
 * Holds process-wide state and helpers shared by the launcher: executable paths, the current
 * culture, a startup flag, a shared WebClient, and wrappers that run 7z.exe. The path fields are
 * static initializers that depend on one another and are evaluated in order when the class is
 * first used.
 */
using Torridex.Launcher.Properties;
using System;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using System.Net;
using System.Xml.Serialization;
using System.Net.Cache;
using System.Security.Cryptography;
namespace Torridex.Launcher
{
    public static class AppCommon
    {
        public static string CurrentCulture;

        public static string GetLocalizationString(string sid)
        {
            // FindResource throws if the key is missing from the application resources, and the
            // cast assumes a string resource.
            return (string)Application.Current.FindResource(sid);
        }

        public static void BeginInvoke( this Dispatcher Dispatcher, Action action )
        {
            Dispatcher.BeginInvoke(action);
        }

        public static void Invoke( this Dispatcher Dispatcher, Action action )
        {
            Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Each following path field builds on the previous ones, so their order must not change.
        /// </summary>
        public static string ExecutableFullname = Environment.ProcessPath;
        public static string ExecutablePath = Path.GetDirectoryName(ExecutableFullname);
        public static string ExecutableFilename = Path.GetFileName(ExecutableFullname);
        public static string UpdatedExecutableFilename = "Update." + ExecutableFilename;
        public static string ApplicationFilename = "Torridex.Client.exe";
        public static string ApplicationFullname = Path.Combine(ExecutablePath, ApplicationFilename);
        /// <summary>
        /// Null when Torridex.Client.exe is absent from the executable's folder.
        /// </summary>
        public static FileVersionInfo ExecutableVersionInfo = File.Exists(ApplicationFullname)?FileVersionInfo.GetVersionInfo(ApplicationFullname):null;
        
        public static void KillProcess(string fullName)
        {
            // MainModule can throw for processes this one may not inspect, so the empty catch
            // skips those and keeps scanning.
            Process[] Processes = Process.GetProcesses();
            foreach (Process p in Processes)
            {
                try{
                    if(p.MainModule.FileName == fullName)
                    {
                        p.Kill();
                    }
                }
                catch{}
            }
        }

        public static string CompressFile(string filename)
        {
            // The relative name keeps its leading separator, and the archive is mirrored under the
            // 7z folder with ".7z" appended.
            var relativeFilename = filename.Substring(ExecutablePath.Length);
            var destFilename = Path.Combine(ExecutablePath, @"7z\" + relativeFilename + ".7z");
            if(File.Exists(destFilename))
            {
                var srcLastWriteTime = File.GetLastWriteTime(filename);
                var dstLastWriteTime = File.GetLastWriteTime(destFilename);
                // An existing archive with the same write time as its source counts as current;
                // null tells callers nothing was produced.
                if(srcLastWriteTime == dstLastWriteTime)
                {
                    return null;
                }
            }
            var process = new Process();
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo.FileName = Path.Combine(ExecutablePath, "7z.exe");
            // 7-Zip's "a" command adds the file to the archive. WaitForExit makes the call return
            // only after compression has finished.
            process.StartInfo.Arguments = string.Format( @"a ""{0}"" ""{1}""" , destFilename , filename );
            process.Start();
            process.WaitForExit();
            return destFilename;
        }

        public static void DecompressFile(string filename)
        {
            var destDirectory = Path.GetDirectoryName(filename);
            var process = new Process();
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo.FileName = Path.Combine(ExecutablePath, "7z.exe");
            // "e" extracts without stored folder paths into the file's own directory, and "-y"
            // answers yes to overwrite prompts. The archive is deleted after extraction.
            process.StartInfo.Arguments = string.Format(@"e ""{0}"" -o""{1}"" -y", filename + ".7z", destDirectory);
            process.Start();
            process.WaitForExit();
            File.Delete(filename + ".7z");
        }

        internal static bool StartupHandled = false;
        internal static WebClient WebClient = new WebClient();
    }
}
