namespace Torridex.Service.Data
{
    /// <summary>
    /// 联系人在本机的处理状态。
    /// </summary>
    public enum MessengerStatus
    {
        Normal,

        /// <summary>
        /// 在黑名单中。
        /// </summary>
        BlackList
    }

    public partial class Contact
    {
        /// <summary>
        /// 联系人在本机的处理状态（黑名单）；不随联系人资料传送。
        /// </summary>
        public MessengerStatus UserStatus { get; set; }

        /// <summary>
        /// 性别（Sex 的取值：1 男，2 女）。
        /// </summary>
        public enum GenderEnum
        {
            Male = 1,
            Female = 2
        }
    }
}
