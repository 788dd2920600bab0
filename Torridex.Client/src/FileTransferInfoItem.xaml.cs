/*
 * Drives one row of a file-transfer list. When the row loads it reads its FileTransferInfo from
 * DataContext, then follows that object's PropertyChanged events to update the progress bar,
 * caption and buttons. Clicks go the other way. Receive asks for a save location through the one
 * shared SaveFileDialog, opens the receive stream and tells the peer through Net to start sending.
 * Refuse notifies the peer and sets the state, and cancel stops sending or receiving according to
 * the transfer's direction. Every click handler uses _context, so Loaded must run before any
 * button is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.IO;

namespace Torridex.Client
{
    /// <summary>
    /// FileTransferInfoItem.xaml 的交互逻辑
    /// </summary>
    public partial class FileTransferInfoItem : UserControl
    {
        /// <summary>
        /// Shared across all items, so whichever item set it last decides the target path for every
        /// receive.
        /// </summary>
        public static Microsoft.Win32.SaveFileDialog SaveFileDialog;

        /// <summary>
        /// Null until Loaded assigns it from DataContext; all click handlers dereference it without
        /// a check.
        /// </summary>
        private FileTransferInfo _context;

        /// <summary>
        /// Reading DataContext is put off to Loaded, by which time the row's data item has been
        /// assigned.
        /// </summary>
        public FileTransferInfoItem()
        {
            InitializeComponent();

            // 延迟加载 核心逻辑
            this.Loaded += FileTransferInfoItem_Loaded;
        }

        private void ButtonOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            // 打开文件夹即打开文件路径
            if (SaveFileDialog != null)
            {
                // Overwrite prompting is turned off, so a receive replaces an existing file with
                // this name.
                SaveFileDialog.FileName = Path.Combine(_context.FilePath, Path.GetFileName(_context.Filename));
                SaveFileDialog.OverwritePrompt = false;
            }
            // Opens the directory itself, not the file, through Util.ProcessStart.
            Util.ProcessStart(_context.FilePath);
        }

        private void ButtonOpenFile_Click(object sender, RoutedEventArgs e)
        {
            // Path.GetFileName keeps only the name part of Filename before joining it to FilePath,
            // so a Filename that holds a directory cannot redirect the path.
            Util.ProcessStart(Path.Combine(_context.FilePath, Path.GetFileName(_context.Filename)));
        }

        private void ButtonReceive_Click(object sender, RoutedEventArgs e)
        {
            // Received once: a later click would delete the file being written or already received.
            if (_context.State != FileTransferState.RequestReceive)
                return;
            // 选择保存位置（从上次保存的目录开始）；不选时不接收
            if (SaveFileDialog == null)
                SaveFileDialog = new Microsoft.Win32.SaveFileDialog();
            // The dialog is seeded with just the name, so the sender's directory part is dropped.
            SaveFileDialog.FileName = Path.GetFileName(_context.Filename);
            // Starts in the folder saved from the last accepted receive; it is written back a few
            // lines below.
            SaveFileDialog.InitialDirectory = AppData.PersonalSettings.SaveFileDialogInitialDirectory;
            // ShowDialog returns a nullable bool, and both false and null (cancelled) leave the
            // transfer untouched in RequestReceive.
            if (SaveFileDialog.ShowDialog() != true)
                return;
            // The chosen path is split into directory and name so that ButtonOpenFile and
            // ButtonOpenFolder can rebuild or open it later.
            _context.FilePath = Path.GetDirectoryName(SaveFileDialog.FileName);
            _context.Filename = Path.GetFileName(SaveFileDialog.FileName);
            AppData.PersonalSettings.SaveFileDialogInitialDirectory = _context.FilePath;

            if (SaveFileDialog != null)
            {
                // An existing file is deleted first because StartReceive opens with OpenOrCreate,
                // which would otherwise keep trailing bytes from a longer old file.
                if (System.IO.File.Exists(SaveFileDialog.FileName))
                {
                    System.IO.File.Delete(SaveFileDialog.FileName);
                }
                // The receive stream is opened first, then the peer is told to start sending.
                _context.StartReceive();
                // Sends only the sender's user id and the transfer Id; the peer matches the
                // request to its transfer by that Id.
                Net.Current.FileTransferReceive(_context.UserId, _context.Id);
            }

            // The handler is added once, by the click that starts the receive.
            _context.PropertyChanged += (objsend, arge) => Dispatcher.BeginInvoke(new Action(() =>
            {
                // Runs alongside the Loaded handler on the same State change: this one manages the
                // open buttons, that one the cancel button.
                if (arge.PropertyName == "State")
                {
                    switch (_context.State)
                    {
                        case FileTransferState.Receiving:
                            {
                                this.ButtonOpenFile.IsEnabled = false;
                                this.ButtonOpenFolder.IsEnabled = false;
                                this.ButtonCancel.IsEnabled = true;
                                this.ButtonOpenFile.IsEnabled = false;

                                // While receiving, the caption shows the chosen file name, not the
                                // sender's original name.
                                this.TextBlockPosition.Text = _context.Filename;
                            };
                            break;
                        case FileTransferState.RefuseReceived:
                        case FileTransferState.RefuseReceiving:
                        case FileTransferState.RefuseSent:
                        case FileTransferState.RefuseSending:
                        case FileTransferState.ReceiveCanceled:
                            {
                                // Any refusal or cancel clears the progress bar and leaves nothing
                                // to open or cancel.
                                this.TransferProgress.Value = 0;
                                this.ButtonOpenFile.IsEnabled = false;
                                this.ButtonCancel.IsEnabled = false;
                                this.ButtonOpenFile.IsEnabled = false;
                            };
                            break;
                        case FileTransferState.CompletedReceive:
                            {
                                this.ButtonOpenFile.IsEnabled = true;
                                this.ButtonOpenFolder.IsEnabled = true;
                                this.ButtonCancel.IsEnabled = false;
                                this.TextBlockPosition.Text = _context.Filename;
                                // A completed receive forces the bar to 100 whatever the last
                                // progress event reported.
                                this.TransferProgress.Value = 100;

                            };
                            break;
                        default:
                            break;
                    }
                }
            }));
        }

        private void ButtonRefuse_Click(object sender, RoutedEventArgs e)
        {
            // The peer is told first. Setting State locally then raises PropertyChanged, which
            // hides the cancel button through the Loaded handler.
            Net.Current.FileTransferRefuse(_context.UserId, _context.Id);
            _context.State = FileTransferState.RefuseReceived;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Upload rows stop the outgoing send and all others stop the incoming receive; both
            // are passed true.
            if (_context.Direction == TransferDirection.Upload)
                _context.StopSend(true);
            else
                _context.StopReceive(true);
        }

        void FileTransferInfoItem_Loaded(object sender, RoutedEventArgs e)
        {
            // An `as` cast yields null for any other DataContext type, and the next line would
            // then throw.
            _context = this.DataContext as FileTransferInfo;
            // 发出的文件没有接收与拒绝
            if (_context.Direction == TransferDirection.Upload)
                this.ButtonReceive.Visibility = this.ButtonRefuse.Visibility = Visibility.Collapsed;

            // Net changes the transfer on its own thread, so the row is updated through the dispatcher.
            _context.PropertyChanged += (objsend, arge) => Dispatcher.BeginInvoke(new Action(() =>
            {
                // PropertyName is matched as a literal string, so renaming these properties on
                // FileTransferInfo silently stops the updates.
                if (arge.PropertyName == "TransferProgress")
                {
                    this.TransferProgress.Value = _context.TransferProgress;

                    // TransferProgress is a 0–1 fraction; 0.375 displays as "name 37%".
                    this.TextBlockPosition.Text = _context.Filename + " " + ((int)(_context.TransferProgress * 100)) + "%";
                }
                else if (arge.PropertyName == "State")
                {
                    switch (_context.State)
                    {
                        case FileTransferState.Sending:
                            {
                                // Both branches make the cancel button visible; only an empty Id
                                // also enables it.
                                if (_context.Id != Guid.Empty)
                                {
                                    this.ButtonCancel.Visibility = Visibility.Visible; // can cancel
                                }
                                else
                                {
                                    this.ButtonCancel.IsEnabled = true;
                                    this.ButtonCancel.Visibility = Visibility.Visible; // can cancel
                                }
                            }; break;
                        case FileTransferState.Receiving:
                            {
                                this.ButtonCancel.IsEnabled = true;
                                this.ButtonCancel.Visibility = Visibility.Visible;
                            };
                            break;
                        // Every refusal, in either direction, and both kinds of cancel end the
                        // transfer here.
                        case FileTransferState.RefuseReceived:
                        case FileTransferState.RefuseReceiving:
                        case FileTransferState.RefuseSent:
                        case FileTransferState.RefuseSending:
                        case FileTransferState.ReceiveCanceled:
                        case FileTransferState.SendCanceled:
                            {
                                // Both disabled and hidden, so a keyboard press cannot reach the
                                // button either.
                                this.ButtonCancel.IsEnabled = false;
                                // Hidden rather than Collapsed, so the row keeps its layout width.
                                this.ButtonCancel.Visibility = Visibility.Hidden; // can not cancel
                            };
                            break;
                        case FileTransferState.CompletedReceive:
                            {
                                this.ButtonCancel.IsEnabled = false;
                                this.ButtonCancel.Visibility = Visibility.Hidden;
                                // These are made visible here, while the receive-click handler
                                // enables them for the same state.
                                this.ButtonOpenFile.Visibility = Visibility.Visible;
                                this.ButtonOpenFolder.Visibility = Visibility.Visible;
                                this.TextBlockPosition.Text = _context.Filename;

                                this.TransferProgress.Value = 100;

                            };
                            break;
                        default:
                            break;
                    }
                }
            }));
        }
    }
}

namespace Torridex.Client.Converter
{
    [ValueConversion(typeof(FileTransferState), typeof(Visibility))]
    public class FileTransferProgressConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
