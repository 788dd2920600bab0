/*
 * Starts the launcher, allowing only one copy to run, and handles command-line maintenance
 * switches before loading the localized string resources. The "/create" and "/list" switches turn
 * the patterns in LocalFileList.txt into LocalFileList.xml, which records a SHA-256 hash for each
 * matched file. "/create" also packs every file and the XML into 7z archives through
 * AppCommon.CompressFile. "/update" copies the running "Update." executable over its plain-named
 * counterpart, and "/url" registers the bbq URL scheme. Paths, file names and helpers all come
 * from AppCommon's shared static fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;
using Torridex.Launcher.Properties;
using Microsoft.Win32;
using System.Diagnostics;
using System.Globalization;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Threading;

namespace Torridex.Launcher
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
        protected override void OnStartup(StartupEventArgs e)
        {
            {
                // Matching by process name finds any other running copy of this executable; the
                // second instance marks startup handled and exits at once.
                Process[] Processes = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
                if(Processes.Length > 1)
                {
                    AppCommon.StartupHandled = true;
                    this.Shutdown();return;
                }
            }

            // Any argument at all marks the run as a command-line task, even an unknown switch
            // that the loop below ignores.
            if(e.Args.Length > 0)
            {
                AppCommon.StartupHandled = true;
            }

            // Switches run in the order given, so "/create /update" builds the file list before
            // copying the executable.
            foreach(string args in e.Args)
            {
                switch(args)
                {
                    case "/create":
                    {
                        this.CreateLocalFileList(true);
                        break;
                    }
                    case "/list":
                    {
                        this.CreateLocalFileList(false);
                        break;
                    }
                    case "/update":
                    {
                        this.Update();
                        break;
                    }
                    case "/url":
                    {
                        this.RegisterUrlProtocol();
                        break;
                    }
                }
            }
            if(e.Args.Length > 0)
            {
                this.Shutdown();
            }
            this.LoadStringResources();

            base.OnStartup(e);
        }

        private void RegisterUrlProtocol()
        {
            // Writes the registry entries Windows needs for a URL scheme: an empty "URL Protocol"
            // value, an icon, and an open command that passes the URL to the client as "%1".
            using(RegistryKey key = Registry.ClassesRoot.CreateSubKey("bbq"))
            {
                key.SetValue("" , "URL:bbq Protocol");
                key.SetValue("URL Protocol" , "");
            }

            using(RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"bbq\DefaultIcon"))
            {
                key.SetValue("" , AppCommon.ApplicationFullname);
            }

            using(RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"bbq\shell\open\command"))
            {
                key.SetValue("", string.Format(@"""{0}"" ""%1""" , AppCommon.ApplicationFullname));
            }
        }

        private void LoadStringResources()
        {
            // A Language.db file next to the executable holds a culture name and overrides the
            // system culture.
            var filename = Path.Combine(
                Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "Language.db");
            if(File.Exists(filename)){
                AppCommon.CurrentCulture = File.ReadAllText(filename);
            }else{
                AppCommon.CurrentCulture = CultureInfo.CurrentCulture.ToString();
            }

            ResourceDictionary dic = new ResourceDictionary();
            // For "zh-CN" the merged dictionaries stay as loaded and an empty dictionary is
            // appended. Any other culture replaces the last merged dictionary with
            // Globalization/StringResources.xaml.
            switch(AppCommon.CurrentCulture)
            {
                case "zh-CN":
                    break;
                default:
                {
                    this.Resources.MergedDictionaries.RemoveAt(this.Resources.MergedDictionaries.Count - 1);
                    dic.Source = new Uri("pack://application:,,,/Globalization/StringResources.xaml");
                    break;
                }
            }
            this.Resources.MergedDictionaries.Add(dic);
        }
        private void Update()
        {
            // Strips the "Update." prefix from the running file name, so "Update.X.exe" is copied
            // to "X.exe". The running file name must start with that prefix.
            var dstFilename = Path.Combine(AppCommon.ExecutablePath, AppCommon.ExecutableFilename.Substring("Update.".Length));
            bool done = false;
            // The copy is retried every 255 ms, killing any process running from the target path,
            // until the target is no longer locked.
            while(!done)
            {
                try{
                    File.Copy(AppCommon.ExecutableFullname, dstFilename, true);
                    done = true;
                }catch{
                    Thread.Sleep(255);
                    AppCommon.KillProcess(dstFilename);
                }
            }
            Process.Start(dstFilename);
        }

        private void CreateLocalFileList(bool compressFile)
        {
            var filename = Path.Combine(AppCommon.ExecutablePath, "LocalFileList.xml");
            // Each line of LocalFileList.txt is either a wildcard pattern, searched in every
            // subdirectory of the executable's folder, or a single path relative to that folder.
            string[] fileListLines = File.ReadAllLines(Path.Combine(AppCommon.ExecutablePath, "LocalFileList.txt"));

            List<string> filenames = new List<string>();
            foreach(string fnl in fileListLines)
            {
                if(fnl.Contains("*"))
                {
                    filenames.AddRange(Directory.GetFiles(AppCommon.ExecutablePath, fnl, SearchOption.AllDirectories));
                }
                else
                {
                    filenames.Add(Path.Combine(AppCommon.ExecutablePath, fnl));
                }
            }

            LocalFileList lfl = new LocalFileList(){
                Informations = new List<FileInformation>(),
                Version = AppCommon.ExecutableVersionInfo.FileVersion.ToString(),
            };

            SHA256 sha256 = SHA256.Create();

            foreach(string fn in filenames)
            {
                // Listed paths that do not exist are skipped, which lets the text file name
                // optional files.
                if(!File.Exists(fn))
                {
                    continue;
                }
                string processedFilename = string.Empty;
                if(compressFile){
                    // CompressFile returns null when an up-to-date archive already exists, so the
                    // timestamp step below is skipped for that file.
                    processedFilename = AppCommon.CompressFile(fn);
                }
                if(fn == filename)
                {

                }
                else
                {
                    var ext = Path.GetExtension(fn);
                    byte[] hash = null;
                    switch(ext.ToLower())
                    {
                        default:
                        {
                            var fileStream = File.Open(fn, FileMode.Open, FileAccess.Read, FileShare.Read);
                            hash = sha256.ComputeHash(fileStream);
                            fileStream.Close();
                            break;
                        }
                    }
                    var lastWriteTime = File.GetLastWriteTimeUtc(fn);
                    // Removes the folder plus its separator: with ExecutablePath "C:\App",
                    // "C:\App\data\a.pak" becomes "data\a.pak".
                    var relativeFilename = fn.Substring(AppCommon.ExecutablePath.Length + 1);

                    var info = new FileInformation(){
                        Name = relativeFilename,
                        Hash = hash
                    };
                    if(!string.IsNullOrEmpty(processedFilename)){
                        // Gives the archive the source file's write time, so the next CompressFile
                        // call sees equal times and skips recompressing an unchanged file.
                        File.SetLastWriteTimeUtc(processedFilename, lastWriteTime);
                    }
                    // The update executable's entry is stored separately as LauncherInformation
                    // and is kept out of the general list.
                    if(Path.GetFileName(fn) == AppCommon.UpdatedExecutableFilename)
                    {
                        lfl.LauncherInformation = info;
                    }
                    else
                    {
                        lfl.Informations.Add(info);
                    }
                }
            }

            XmlSerializer serializer = new XmlSerializer(lfl.GetType());
            using(FileStream fs = File.Create(filename)){
                serializer.Serialize(fs , lfl);
            }

            if(compressFile){
                // The XML list is written before it is compressed, so its archive holds the
                // finished list.
                AppCommon.CompressFile(filename);
            }
        }
    }
}
