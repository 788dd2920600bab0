/*
 * Adds chat-room window strings to StringResources. Each property looks up its own name through
 * Find, so a key that the loaded dictionary lacks yields null.
 */
namespace Torridex.Service
{
    /// <summary>
    /// 聊天室窗口的界面字符串。
    /// </summary>
    public partial class StringResources
    {
        public string Petition { get { return Find("Petition"); } }

        public string PersonalProfile { get { return Find("PersonalProfile"); } }

        public string ChannelAccessType_Normal { get { return Find("ChannelAccessType_Normal"); } }

        public string ChannelAccessType_Private { get { return Find("ChannelAccessType_Private"); } }
    }
}
