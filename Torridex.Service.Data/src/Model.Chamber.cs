using System.Collections.ObjectModel;

namespace Torridex.Service.Data
{
    /// <summary>
    /// Members the client's chamber screens keep on these types; they are not mapped and do not
    /// travel (the data contract skips them and runs no initializer, so lists are made on first use).
    /// </summary>
    public partial class ChamberView
    {
        /// <summary>
        /// 聊天室的成员。
        /// </summary>
        public ObservableCollection<ChamberUserView> Users
        {
            get { return _users ?? (_users = new ObservableCollection<ChamberUserView>()); }
            set { _users = value; }
        }
        private ObservableCollection<ChamberUserView> _users;

        /// <summary>
        /// 频道数。
        /// </summary>
        public byte ChannelNumber { get; set; }
    }

    public partial class ChamberUserView
    {
        /// <summary>
        /// 签名（联系人的 Signature）。
        /// </summary>
        public string Motto { get; set; }

        /// <summary>
        /// 性别（联系人的 Sex）。
        /// </summary>
        public sbyte Gender { get; set; }

        /// <summary>
        /// 本地保存的形象图片（LocalMyAvatar 下的文件）。
        /// </summary>
        public string MyAvatarProfile { get; set; }

        /// <summary>
        /// 形象已更换，场景中的角色要重新加载。
        /// </summary>
        public bool Update { get; set; }
    }

    public partial class ChamberChannel
    {
        /// <summary>
        /// 频道中的用户。
        /// </summary>
        public ObservableCollection<ChamberUserView> Users
        {
            get { return _users ?? (_users = new ObservableCollection<ChamberUserView>()); }
            set { _users = value; }
        }
        private ObservableCollection<ChamberUserView> _users;

        /// <summary>
        /// 频道资料已更改，列表要刷新。
        /// </summary>
        public bool Update { get; set; }
    }

    public partial class SpecialGallery
    {
        /// <summary>
        /// 图厅元素的下载结果。
        /// </summary>
        public LoadError Load { get; set; }

        /// <summary>
        /// 点击时的动作。
        /// </summary>
        public OnClickCall OnClickFunc { get; set; }

        /// <summary>
        /// 与图片一起显示的媒体。
        /// </summary>
        public EmbeddedMedia EmbeddedMedia { get; set; }
    }

    /// <summary>
    /// 图厅元素下载的结果，按轻重排列：TryAgain 之后的值表示要重新下载。
    /// </summary>
    public enum LoadError
    {
        None,
        TryAgain,
        Corrupted
    }
}
