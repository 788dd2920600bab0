using System;

namespace Torridex.Client
{
    /// <summary>
    /// 聊天室的个人设置。
    /// </summary>
    public partial class PersonalSettings
    {
        private OwnerEmptyChannelHandle _ownerEmptyChannelHandle = OwnerEmptyChannelHandle.Notify;
        private ViewerEmptyChannelHandle _viewerEmptyChannelHandle = ViewerEmptyChannelHandle.Notify;
        private Alert _alerts = Alert.ChamberChannelClose | Alert.ChamberDelete;

        /// <summary>
        /// 拥有者独自留在频道中时：提示，或删除频道。
        /// </summary>
        public OwnerEmptyChannelHandle OwnerEmptyChannelHandle
        {
            get { return _ownerEmptyChannelHandle; }
            set { _ownerEmptyChannelHandle = value; }
        }

        /// <summary>
        /// 其他人独自留在频道中时：提示，或换到别的频道。
        /// </summary>
        public ViewerEmptyChannelHandle ViewerEmptyChannelHandle
        {
            get { return _viewerEmptyChannelHandle; }
            set { _viewerEmptyChannelHandle = value; }
        }

        /// <summary>
        /// 要提示的事件。
        /// </summary>
        public Alert Alerts
        {
            get { return _alerts; }
            set { _alerts = value; }
        }

        public bool IsAlert(Alert alert)
        {
            return (_alerts & alert) == alert;
        }
    }

    public enum OwnerEmptyChannelHandle
    {
        Notify,
        DeleteChannel
    }

    public enum ViewerEmptyChannelHandle
    {
        Notify,
        Move
    }

    [Flags]
    public enum Alert
    {
        None = 0,
        ChamberChannelClose = 1,
        ChamberDelete = 2
    }
}
