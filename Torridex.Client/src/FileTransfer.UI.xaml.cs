/*
 * Shows the list of file transfers and keeps it in step with connection state. Data is a static
 * collection shared by every viewer, and Net.FileTransfers tracks the same transfers by Id.
 * SendFile adds an upload to both and sends the request. ConnectionLostHandle closes the streams
 * of a lost contact's transfers and removes them from both places on the UI thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Td = Torridex.Client.TransferDirection;
using System.Collections.ObjectModel;
using Torridex.Service;

namespace Torridex.Client
{
    public partial class FileTransferViewer : UserControl, IWindowContent
    {
        public static FileTransferViewer Instance;

        /// <summary>
        /// Static, so entries outlive any one viewer window; each entry is also stored in
        /// Net.FileTransfers under its Id.
        /// </summary>
        public static ObservableCollection<FileTransferInfo> Data = new ObservableCollection<FileTransferInfo>();

        private ThemeWindow _host;

        public static void ConnectionLostHandle(int userId)
        {
            Action aciton = new Action(() =>
            {
                // The loop works on a copy because items are removed from Data inside it, which
                // would break enumeration of the collection itself.
                FileTransferInfo[] list = FileTransferViewer.Data.ToArray();

                foreach (FileTransferInfo item in list)
                {
                    if (item.UserId == userId)
                    {
                        if (item.Direction == Td.Upload)
                        {
                            // Uploads are flushed before closing, and downloads are only closed.
                            item.Stream?.Flush();
                            item.Stream?.Close();
                            item.Stream?.Dispose();
                        }

                        if (item.Direction == Td.Download)
                        {
                            item.Stream?.Close();
                            item.Stream?.Dispose();
                        }

                        FileTransferViewer.Data.Remove(item);
                        // The entry is removed from the Net table too, so nothing looks up this
                        // transfer by Id afterwards.
                        Net.FileTransfers.TryRemove(item.Id, out _);
                    }
                }
            });
            // Invoke runs the cleanup on the UI thread, which owns the bound collection, and
            // blocks the caller until it finishes.
            Application.Current.Dispatcher.Invoke(aciton);
        }

        /// <summary>
        /// 向联系人发送文件：请求对方接收（对方接收后 Net 逐块发出），并显示传输列表。
        /// </summary>
        public static void SendFile(int userId, string path)
        {
            // FileInfo.Length throws if the file does not exist, which happens before anything is
            // added or sent.
            var info = new FileTransferInfo { Id = Guid.NewGuid(), UserId = userId, Direction = Td.Upload, FilePath = Path.GetDirectoryName(path), Filename = Path.GetFileName(path), FileSize = new FileInfo(path).Length, State = FileTransferState.RequestSend };
            // The transfer is registered under its new Id before the request goes out, so it can
            // be found by Id once the request is sent.
            Net.FileTransfers[info.Id] = info;
            Data.Add(info);
            Net.Current.FileTransferRequest(userId, info.Id, path, info.FileSize);
            // 拖放结束后再显示（模态窗口）
            Application.Current.Dispatcher.BeginInvoke(new Action(ShowIfClosed));
        }

        /// <summary>
        /// 传输列表没有显示时显示它。
        /// </summary>
        public static void ShowIfClosed()
        {
            // The list is shown when no viewer has been made yet or the last one is no longer in a
            // window.
            if (Instance == null || Window.GetWindow(Instance) == null)
                Show();
        }

        public static void Show()
        {
            ThemeWindow window = new ThemeWindow { Content = (Instance = new FileTransferViewer()) };
            window.ShowWindow(window.Content as IWindowContent);
            window.ShowDialog();
        }

        public FileTransferViewer()
        {
            InitializeComponent();
        }

        #region Initialize
        private void FileTransferViewer_Loaded(object sender, RoutedEventArgs e)
        {
            _host = Parent as ThemeWindow;
            _host.Title = StringResources.Instance.FileTransferViewer;
            _host.SizeToContent = SizeToContent.Manual;
            _host.Height = 600 + 34;
            _host.Width = 900 + 10;
        }
        #endregion

        #region IWindowContentManager Members
        public void LoadContent()
        {
            // Title and size are set on Loaded, after the control has been placed in its
            // ThemeWindow.
            base.Loaded += new RoutedEventHandler(FileTransferViewer_Loaded);
        }

        public void UnloadContent()
        {
        }
        #endregion
    }
}
