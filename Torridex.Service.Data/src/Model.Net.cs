using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Torridex.Service.Data
{
    /// <summary>
    /// Members the client reads and the model does not map: they travel in the data contract only.
    /// </summary>
    public partial class Contact
    {
        [DataMember()]
        public string DisplayName { get; set; }

        /// <summary>
        /// 不在好友列表中的用户。
        /// </summary>
        [DataMember()]
        public bool Stranger { get; set; }

        /// <summary>
        /// 形象（Avatar）编号。
        /// </summary>
        [DataMember()]
        public long ContactDialogContent { get; set; }

        /// <summary>
        /// 好友关系的状态。
        /// </summary>
        [DataMember()]
        public ContactStatusEnum ContactState { get; set; }
    }

    public partial class ChamberView
    {
        /// <summary>
        /// 标志位：1 为不在个人资料中显示。
        /// </summary>
        [DataMember()]
        public int Configuration { get; set; }
    }

    public partial class ChamberChannel
    {
        /// <summary>
        /// 频道图厅的元素（GET_GALLERY_ELEMENTS）。
        /// </summary>
        public List<SpecialGallery> SpecialGallery { get; set; }
    }
}
