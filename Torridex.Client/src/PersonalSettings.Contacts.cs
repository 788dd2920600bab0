using System.Collections.Generic;

namespace Torridex.Client
{
    /// <summary>
    /// 联系人的个人设置。
    /// </summary>
    public partial class PersonalSettings
    {
        /// <summary>
        /// 本机黑名单中的联系人号（其 Contact.UserStatus 为 BlackList，消息不再提示）。
        /// </summary>
        public List<int> ContactBlacklist { get; set; } = new List<int>();
    }
}
