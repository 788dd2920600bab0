using System;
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
        /// Static so the list, and the binding to it, outlive any single viewer window.
        /// </summary>
        public static ObservableCollection<FileTransferInfo> Data = new ObservableCollection<FileTransferInfo>();

        private ThemeWindow _host;

        /// <summary>
        /// Can be called off the UI thread, so the work is sent to the viewer's dispatcher. It
        /// throws if no viewer has been shown yet.
        /// </summary>
        public static void ConnectionLostHandle(int userId)
        {
            Action aciton = new Action(() =>
            {
                // Iterates over a snapshot because items are removed from Data inside the loop.
                FileTransferInfo[] list = FileTransferViewer.Data.ToArray();

                foreach (FileTransferInfo item in list)
                {
                    if (item.UserId == userId)
                    {
                        if (item.Direction == Td.Upload)
                        {
                            // Uploads are flushed before closing, and downloads are only closed.
                            item.Stream.Flush();
                            item.Stream.Close();
                            item.Stream.Dispose();
                        }

                        if (item.Direction == Td.Download)
                        {
                            item.Stream.Close();
                            item.Stream.Dispose();
                        }

                        FileTransferViewer.Data.Remove(item);
                    }
                }
            });
            Instance.Dispatcher.Invoke(aciton);
        }

        public static void Show()
        {
            ThemeWindow c = new ThemeWindow { Content = (Instance = new FileTransferViewer()) };
            c.ShowWindow(c.Content as IWindowContent);
            c.ShowDialog();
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
            // The extra 34 and 10 pixels presumably make room for the window chrome around a
            // 900x600 content area.
            _host.Height = 600 + 34;
            _host.Width = 900 + 10;
        }
        #endregion

        #region IWindowContentManager Members
        public void LoadContent()
        {
            base.Loaded += new RoutedEventHandler(FileTransferViewer_Loaded);
        }

        public void UnloadContent()
        {
        }
        #endregion
    }
}
