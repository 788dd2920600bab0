namespace Torridex.Service
{
    /// <summary>
    /// 聊天室窗口的界面字符串。
    /// </summary>
    public partial class StringResources
    {
        public string Petition { get { return Find("Petition"); } }

        public string PersonalProfile { get { return Find("PersonalProfile"); } }
    }
}
