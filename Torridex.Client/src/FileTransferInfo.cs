/*
 * Tracks one file transfer with another user in either direction, exposing Position,
 * TransferProgress and State through property-change events. A send begins with StartSend, which
 * opens the file and a 255-byte buffer; each SendData call then reads and sends one block, until a
 * read returns nothing, when an empty block marks the end and StopSend closes the file. A receive
 * begins with StartReceive, which opens the target file for writing; ReceiveData writes each
 * incoming block, and StopReceive reports completion or cancellation to the peer. Each data method
 * needs its Start call first, since that call creates the stream it uses.
 */
using System;
using System.IO;

namespace Torridex.Client
{
    public class FileTransferInfo : System.ComponentModel.INotifyPropertyChanged
    {
        public Guid Id { get; set; }

        public int UserId { get; set; }

        public string Handler { get; set; }

        /// <summary>
        /// 上传（发送）或下载（接收）。
        /// </summary>
        public TransferDirection Direction { get; set; }

        /// <summary>
        /// 传输中的文件流；未开始或已结束时为关闭的流或 null。
        /// </summary>
        public FileStream Stream { get { return _fileStream; } }


        public string Filename { get; set; }

        public string FilePath { get; set; }

        public long FileSize { get; set; }

        int _position;
        public int Position
        {
            get { return _position; }
            set
            {
                // The setters raise PropertyChanged only on a real change, so assigning an equal
                // value causes no notification.
                if (_position != value)
                {
                    _position = value;

                    // Progress is the byte position over the file size; for example, 510 of 1020
                    // bytes gives 0.5. TransferProgress is raised before Position.
                    TransferProgress = Position / (double)FileSize;

                    OnPropertyChanged("Position");
                }
            }
        }

        double _transferProgress;
        public double TransferProgress
        {
            get { return _transferProgress; }
            set
            {
                if (_transferProgress != value)
                {
                    _transferProgress = value;
                    OnPropertyChanged("TransferProgress");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        FileTransferState _state;
        public FileTransferState State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged("State");
                }
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #region private field

        FileStream _fileStream;

        byte[] _buffer;

        /// <summary>
        /// 发送速度
        /// </summary>
        int _sendBlockSize;

        // 监控用
        System.Diagnostics.Stopwatch _stopWatch;

        TimeSpan _lastTime;

        #endregion

        #region Receive

        public void StartReceive()
        {
            // Only the last part of Filename is kept, so a received name such as dir\a.txt is
            // written as a.txt inside FilePath.
            _fileStream = new FileStream(Path.Combine(FilePath, Path.GetFileName(Filename)), FileMode.OpenOrCreate, FileAccess.Write);

            State = FileTransferState.Receiving;
        }

        #endregion

        #region Send

        public void StartSend()
        {
            // The sender uses Filename as given under FilePath and opens it read-only with
            // FileShare.Read, so others can still read the file during the send.
            _fileStream = new FileStream(Path.Combine(FilePath, Filename), FileMode.Open, FileAccess.Read, FileShare.Read);
            // The buffer length sets the block size: each SendData call sends at most 255 bytes.
            _buffer = new byte[255];
            _stopWatch = new System.Diagnostics.Stopwatch();
            // _lastTime starts at zero, so the first block is timed from the stopwatch's start.
            _lastTime = TimeSpan.Zero;
            State = FileTransferState.Sending;
        }

        public void SendData()
        {
            int blockSize = _buffer.Length;
            // The stopwatch runs only while a block is read and sent, and Elapsed keeps adding up
            // across calls, so subtracting _lastTime gives the time for this block alone.
            _stopWatch.Start();
            int readBytes = _fileStream.Read(_buffer, 0, blockSize);
            if (readBytes > 0)
            {
                // 发送文件数据块
                Net.Current.FileTransferSend(UserId, Id, _buffer, readBytes);

                Position += readBytes;

                _stopWatch.Stop();
                TimeSpan ts = _stopWatch.Elapsed;
                double elapsedMilliseconds = (ts - _lastTime).TotalMilliseconds;
                // A zero difference is skipped to avoid dividing by zero, and the previous rate
                // stays.
                if (elapsedMilliseconds > 0)
                {
                    // The rate is in bytes per millisecond and uses the full buffer size even for
                    // a short last block; for example, 255 bytes over 2 ms gives 127 after
                    // truncation.
                    _sendBlockSize = (int)(blockSize / elapsedMilliseconds); // byte/ms
                }

                _lastTime = ts;
            }
            else // 当作结束位置
            {
                // 文件已发送信息：一个空的数据块
                Net.Current.FileTransferSend(UserId, Id, _buffer, 0);

                // 关闭文件发送
                StopSend();
            }
        }

        /// <summary>
        /// On cancel the peer is told first. StopSend then sets CompletedSend, which the cancel
        /// branch replaces with SendCanceled, so listeners see both states in turn.
        /// </summary>
        public void StopSend(bool cancel)
        {
            if (cancel)
            {
                // 取消发送文件信息
                Net.Current.FileTransferCancel(UserId, Id);
            }

            // 关闭文件发送
            StopSend();
            if (cancel)
                State = FileTransferState.SendCanceled;
        }

        public void StopSend()
        {
            _buffer = null;
            // 对方接收之前取消时文件还没有打开
            if (_fileStream != null)
                _fileStream.Close();
            State = FileTransferState.CompletedSend;
        }

        #endregion

        public void ReceiveData(byte[] buffer)
        {
            // Each incoming block is written whole at the stream's current position, so the file
            // is built in the order the blocks are passed in.
            _fileStream.Write(buffer, 0, buffer.Length);
            Position += buffer.Length;
        }
        /// <summary>
        /// Ends a receive that finished normally.
        /// </summary>
        public void StopReceive()
        {
            StopReceive(false);
        }

        /// <summary>
        /// Tells the peer either that the transfer was canceled or that the file was received, then
        /// closes the stream if StartReceive opened one and sets the matching final state.
        /// </summary>
        public void StopReceive(bool cancel)
        {
            if (cancel)
            {
                // 取消发送文件信息
                Net.Current.FileTransferCancel(UserId, Id);
            }
            else
            {
                // 文件已接收信息
                Net.Current.FileTransferReceive(UserId, Id);
            }
            if (_fileStream != null)
                _fileStream.Close();
            State = cancel ? FileTransferState.ReceiveCanceled : FileTransferState.CompletedReceive;
        }
    }
}
