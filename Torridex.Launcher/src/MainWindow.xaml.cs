/*
 * A self-updating launcher. On a background task it checks for the 7-Zip files and downloads the
 * file list from the configured server. If its own SHA-256 differs from the list, it replaces
 * itself; otherwise it downloads every listed file that is missing or whose hash differs, then
 * starts the application and closes. Downloads share one WebClient and are made blocking by
 * waiting on an AutoResetEvent that the completion handler sets. Every UI change is posted to the
 * window's Dispatcher, and the window appears only once there is progress or an error to show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Xml.Serialization;
using System.Threading;
using System.Windows.Threading;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Torridex.Launcher.Properties;

namespace Torridex.Launcher
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
        /// <summary>
        /// The success branch of DownloadFileCompleted sets this, and DownloadFile waits on it.
        /// Because it auto-resets, each wait consumes exactly one completion.
        /// </summary>
        private AutoResetEvent _waitDownloadCompleted = new AutoResetEvent(false);
        /// <summary>
        /// Stays true until DispatchShow first posts Show, so that method makes the window visible
        /// at most once.
        /// </summary>
        private bool _hide = true;
        /// <summary>
        /// Created in LocalFileListHandle and reused for every hash, including those in UpdateFile,
        /// which relies on that setup having run first.
        /// </summary>
        private SHA256 _sha256;

		public MainWindow()
		{
            this.InitializeComponent();
            this.ButtonMinimize.Click += new RoutedEventHandler(this.ButtonMinimize_Click);
            this.ButtonClose.Click += new RoutedEventHandler(this.ButtonClose_Click);
            this.SetTextLog(AppCommon.GetLocalizationString("_Startup"));
            this.ResetDownloadProgress();

            // When AppCommon.StartupHandled is true, nothing runs here beyond the startup text.
            // Otherwise any running copy of the application is killed first so its files can be
            // replaced. The update then runs on a separate task because it blocks on each
            // download.
            if(!AppCommon.StartupHandled)
            {
                AppCommon.KillProcess(AppCommon.ApplicationFullname);
                Task.Factory.StartNew( () => {
                    this.LocalFileListHandle();
                } );
            }
        }

        private void ButtonClose_Click(object sender , RoutedEventArgs e) {
            this.Close();
        }

        private void ButtonMinimize_Click(object sender , RoutedEventArgs e) {
            // Only a window in the normal state is minimized; a maximized one is left as it is.
            if(this.WindowState == System.Windows.WindowState.Normal)
            {
                this.WindowState = System.Windows.WindowState.Minimized;
            }
        }

        private void DispatchUpdate(string filename)
        {
            AppCommon.BeginInvoke(Dispatcher, delegate
            {
                // Starts the downloaded launcher with /update and then closes this one, both on
                // the UI thread.
                Process.Start(filename, "/update");
                Close();
            });
        }

        private void DispatchClose()
        {
            AppCommon.BeginInvoke(Dispatcher, delegate
            {
                Close();
            });
        }

        private void DispatchCloseAndRunApplication()
        {
            AppCommon.BeginInvoke(Dispatcher, delegate 
            {
                // The application is started before the window closes, so the launch call has
                // returned by the time the launcher exits.
                Process.Start(AppCommon.ApplicationFullname);
                Close();
            });
        }

        private void SetTextLog(string log, bool append)
        {
            // Posted rather than set directly because callers run on the background task. With
            // append true, the text is added to the current content instead of replacing it.
            AppCommon.BeginInvoke(Dispatcher, () =>
            {
                if(append)
                {
                    TextLog.Content += log;
                }
                else
                {
                    TextLog.Content = log;
                }
            });
        }

        private void SetTextLog(string log)
        {
            this.SetTextLog(log, false);
        }

        private Uri GetDownloadFileUri(string filename)
        {
            // Every file is fetched as its name plus ".7z" from the configured host and port; for
            // example, LocalFileList.xml is requested as LocalFileList.xml.7z.
            return new Uri(string.Format("http://{0}:{1}/{2}"
            , Settings.Default.FileListServerAddress
            , Settings.Default.FileListServerPort
            , filename + ".7z"));
        }

        private void ResetDownloadProgress()
        {
            AppCommon.BeginInvoke(this.Dispatcher, () =>
            {
                DownloadProgress.Visibility = Visibility.Hidden;
                DownloadProgress.Minimum = 0;
                // This range only holds until the next download, because the progress handler
                // replaces Maximum with the expected byte count.
                DownloadProgress.Maximum = 255;
                DownloadProgress.Value = 0;
            });
        }

        private void DownloadFile(Uri address, string filename)
        {
            // The archive is saved beside the target under the target's name plus ".7z", and
            // DecompressFile is then given the target name.
            var filenameTemp = filename + ".7z";
            AppCommon.WebClient.DownloadFileAsync(address, filenameTemp);
            // Blocks this thread until the success branch of the completion handler sets the
            // event. Decompression must not start before the archive is complete.
            _waitDownloadCompleted.WaitOne();
            AppCommon.DecompressFile(filename);
        }

        private void LocalFileListHandle()
        {
            // The do/while(false) block lets each early exit break to the single end of the
            // method.
            do
            {
                // Both 7-Zip files must sit next to the launcher because decompression needs them.
                // Without them, an error is shown for about two seconds and the window closes.
                if(!File.Exists(Path.Combine(AppCommon.ExecutablePath, "7z.exe"))
                || !File.Exists(Path.Combine(AppCommon.ExecutablePath, "7z.dll")))
                {
                    DispatchShow();
                    SetTextLog(AppCommon.GetLocalizationString("_7zError"));
                    Thread.Sleep(2048);
                    DispatchClose();
                    break;
                }

                bool deleted = false;
                string fullName = Path.Combine(AppCommon.ExecutablePath, AppCommon.UpdatedExecutableFilename);
                // Loops until the leftover updated launcher is gone. Each failed delete waits 255
                // ms, kills any process running from that path, and tries again. File.Delete does
                // not fail when the file is absent, so the usual case ends in one pass.
                while(!deleted)
                {
                    try
                    {
                        File.Delete(fullName);
                        deleted = true;
                    }
                    catch
                    {
                        Thread.Sleep(255);
                        AppCommon.KillProcess(fullName);
                    }
                }
                
                _sha256 = SHA256.Create();
                // Disables caching so the list and every file always come from the server.
                AppCommon.WebClient.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                // These handlers are attached to the shared WebClient once per run and serve every
                // later download, so they must be in place before the first DownloadFile call.
                AppCommon.WebClient.DownloadProgressChanged += (sender, e) =>
                {
                    AppCommon.BeginInvoke(Dispatcher, () =>
                    {
                        DownloadProgress.Visibility = System.Windows.Visibility.Visible;
                        DownloadProgress.Minimum = 0;
                        // The bar's range follows the total byte count of the download currently
                        // running.
                        DownloadProgress.Maximum = e.TotalBytesToReceive;
                        DownloadProgress.Value = e.BytesReceived;
                    });
                };
                AppCommon.WebClient.DownloadFileCompleted += (sender, e) =>
                {
                    // On failure the error message is shown, the thread pauses about two seconds,
                    // and the window is closed.
                    if(e.Error != null)
                    {
                        DispatchShow();
                        SetTextLog(string.Format(AppCommon.GetLocalizationString("_DownloadError"), e.Error.Message));
                        Thread.Sleep(2048);
                        DispatchClose();
                    }
                    else
                    {
                        // A short pause and a progress reset happen before the waiting
                        // DownloadFile is released.
                        Thread.Sleep(255);
                        this.ResetDownloadProgress();
                        _waitDownloadCompleted.Set();
                    }
                };
                var remoteFilename = "LocalFileList.xml";
                Uri remoteUri = this.GetDownloadFileUri(remoteFilename);
                string localFullname = Path.Combine(
                    AppCommon.ExecutablePath , remoteFilename);
                string updatedExecutableFullName = string.Empty;
                LocalFileList lfl;
                byte[] hash;

                // Any exception from downloading, parsing, hashing or a rejected list entry lands
                // in the catch below, which shows the message and closes the window.
                try
                {
                    // get last localfile list
                    this.DownloadFile(remoteUri , localFullname);
                    
                    var xmlSerializer = new XmlSerializer(typeof(LocalFileList));
                    // The list is read from the decompressed file, and the file is then deleted so
                    // it does not stay in the program folder.
                    using(FileStream fs = File.Open(localFullname , FileMode.Open, FileAccess.Read, FileShare.Read)){
                        lfl = xmlSerializer.Deserialize(fs) as LocalFileList;
                    }
                    File.Delete(localFullname);
                    
                    // main file version check
                    using(FileStream fs = File.Open(AppCommon.ExecutableFullname, FileMode.Open, FileAccess.Read, FileShare.Read)){
                        hash = _sha256.ComputeHash(fs);
                    }
                        // If the launcher's hash differs from the list's launcher hash, the new
                        // launcher is downloaded and started with /update, then the loop is left.
                        // No other file is checked on that run.
                        if( !hash.SequenceEqual(lfl.LauncherInformation.Hash) )
                        {
                            SetTextLog(AppCommon.GetLocalizationString("_UpdatingMainFile"));
                            DispatchShow();
                            updatedExecutableFullName = Path.Combine(
                                AppCommon.ExecutablePath , AppCommon.UpdatedExecutableFilename);
                            this.DownloadFile(this.GetDownloadFileUri(AppCommon.UpdatedExecutableFilename), updatedExecutableFullName);
                            this.DispatchUpdate(updatedExecutableFullName);
                            break;
                        }

                    AppCommon.BeginInvoke(Dispatcher, new Action(() => {
                        this.Title = string.Format(AppCommon.GetLocalizationString("_UpdateTo"), lfl.Version);
                    }));
                    
                    // The main application's entry is moved to the end so it is updated after
                    // every other file; for example, [app, a.dll, b.dll] becomes [a.dll, b.dll,
                    // app].
                    var fileInfo = lfl.Informations.FirstOrDefault(a => a.Name == AppCommon.ApplicationFilename);
                    
                    if(fileInfo != null)
                    {
                        lfl.Informations.Remove(fileInfo);
                        lfl.Informations.Add(fileInfo);
                    }
                    
                    DispatchShow();
                    foreach(var fi in lfl.Informations)
                    {
                        SetTextLog(AppCommon.GetLocalizationString("_CheckUpdate"));
                        // Names come from the downloaded list, so each one is resolved to a full
                        // path and rejected if it would land outside the launcher folder, for
                        // example ..\x.dll.
                        var fullname = Path.GetFullPath(Path.Combine(AppCommon.ExecutablePath, fi.Name));
                        if(!IsUnderExecutablePath(fullname))
                        {
                            throw new InvalidDataException("Invalid file name in file list: " + fi.Name);
                        }

                        if(File.Exists(fullname))
                        {
                            var ext = Path.GetExtension(fullname);
                            byte[] calcHash = null;
                            // Every extension takes the default branch, which hashes the whole
                            // file with SHA-256.
                            switch(ext.ToLower())
                            {
                                default:
                                {
                                    var fileStream = File.Open(fullname, FileMode.Open, FileAccess.Read, FileShare.Read);
                                    calcHash = _sha256.ComputeHash(fileStream);
                                    fileStream.Close();
                                    break;
                                }
                            }

                            // A file is downloaded only when it is missing or its hash differs
                            // from the list.
                            if( !calcHash.SequenceEqual(fi.Hash) )
                            {
                                this.UpdateFile(fi , fullname);
                            }
                        }
                        else
                        {
                            this.UpdateFile(fi , fullname);
                        }
                    }
                    
                    // Reached only after every listed file has been checked and updated where
                    // needed; starts the application and closes.
                    this.DispatchCloseAndRunApplication();
                    
                }
                catch( Exception e ) {
                    // Posted to the UI thread because the exception is raised on the background
                    // task.
                    AppCommon.BeginInvoke(Dispatcher, delegate{
                        MessageBox.Show( e.Message );
                        this.Close();
                    });
                }
            }
            while(false);
        }
        
        /// <summary>
        /// Creates the target folder, downloads the file, and checks its hash. On a mismatch it
        /// calls itself with retry reduced by one, so the default of 3 allows four downloads before
        /// throwing.
        /// </summary>
        private void UpdateFile(FileInformation fileInformation , string fullname , int retry = 3 )
        {
            this.DispatchShow();
            var filename = Path.GetFileName(fullname);
            SetTextLog(string.Format(AppCommon.GetLocalizationString("_Downloading"), filename));
            Directory.CreateDirectory( Path.GetDirectoryName(fullname) );
            
            bool done = false;
            // Downloads that throw are retried every 255 ms with no limit, and only a completed
            // download leaves this loop.
            while(!done)
            {
                try
                {
                    this.DownloadFile(this.GetDownloadFileUri(fileInformation.Name), fullname);
                    done = true;
                }
                catch{
                    Thread.Sleep(255);
                }
            }
            // File integrity check
            FileStream file = File.Open(fullname, FileMode.Open, FileAccess.Read, FileShare.Read);
            byte[] hash = _sha256.ComputeHash(file);
            file.Close();

            if(!hash.SequenceEqual(fileInformation.Hash))
            {
                if(retry == 0)
                {
                    throw new InvalidDataException("Downloaded file does not match the file list: " + fileInformation.Name);
                }
                Thread.Sleep(255);
                this.UpdateFile(fileInformation , fullname , retry - 1);
            }
        }

        private static bool IsUnderExecutablePath(string fullname)
        {
            // A trailing separator is added before comparing, so a sibling folder that shares the
            // prefix, such as App2 next to App, does not pass. The comparison ignores case.
            var basePath = Path.GetFullPath(AppCommon.ExecutablePath);
            if(!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            return fullname.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        private void DispatchShow()
        {
            // Only the first call posts Show, and later calls do nothing. The flag is checked and
            // set on the calling thread, while Show itself runs on the UI thread.
            if(_hide)
            {
                _hide = false;
                AppCommon.BeginInvoke(Dispatcher, () => { this.Show(); });
            }
        }
    }
}
