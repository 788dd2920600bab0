/*
 * Collects user-facing prompt strings, cache folder paths and the version text. It also holds a
 * one-button prompt helper and a static holder for gallery image slices keyed by row and column.
 */
using System.IO;

namespace Torridex.Client
{
    /// <summary>
    /// 网络层的提示文字、缓存目录和版本号。
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// 收到的图片的缓存目录（相对程序的工作目录）。
        /// </summary>
        public const string CACHE_TEMP = "Cache";
        /// <summary>
        /// A relative path that ends in the platform separator, such as Cache\Microblog\ on
        /// Windows, so a file name can be appended directly.
        /// </summary>
        public static string CACHE_TEMP_MICROBLOG_MY_MEDIA_IMAGE = Path.Combine(CACHE_TEMP, "Microblog") + Path.DirectorySeparatorChar;
        public static string CURRENT_VERSION = "1.0";

        /// <summary>
        /// Plain static fields rather than const, so they are read at run time and can be
        /// reassigned.
        /// </summary>
        public static string SERVER_CONNECTION_ERROR = "无法连接服务器";
        public static string OPERATION_COMPLETE = "操作完成";
        public static string MESSAGE_REGISTER_SUCCESSFULLY = "，注册成功";
        public static string MESSSAGE_SETSTATUS_FAILED = "设置状态失败";
        public static string REMOVEDSUCCESS = "删除成功";
        public static string USERPLEASE = "用户";
        public static string AGREED = "已同意您的好友请求";
        public static string REFUSED = "拒绝了您的好友请求";
        /// <summary>
        /// Same text as USERPLEASE but a separate field, so changing one leaves the other as it
        /// was.
        /// </summary>
        public static string REQUEST_CONTACT_EARLIER = "用户";
        public static string REQUEST_CONTACT_ADD = "请求加您为好友";
        public static string REQUEST_CONTACT_SUBMIT_REQUEST_HAS_SENT = "好友请求已发送";
        public static string REQUEST_CONTACT_WAITFOR_PROPOSAL = "请等待对方回复";
        public static string REQUEST_CONTACT_SOMETHING_ERROR = "好友请求发送失败";
        public static string STATE_ALREADY_ADD_CONTACT = "对方已是您的好友";
        public static string DEFAULT_CONTACT_DISPLAYNAME = "";
        public static string DEFAULT_CONTACT_GROUP = "我的好友";
        public static string PROMOTE_NOREPLY = "对方不在线";
        public static string CHAMBER_NOTICE = "欢迎来到聊天室";
        public static string CHAMBER_DELETED = "图片已删除";
        public static string CHAMBER_PETITION__SUBMITED = "申请已提交";
        public static string CHAMBER_PETITION__ALREADY_ADMIN = "您已是聊天室管理员";
        public static string PROMOTE_CREATE_CHAMBER = "聊天室创建成功";
        public static string PROMOTE_CREATE_CHAMBER_FAILED = "聊天室创建失败";
        public static string PROMOTE_CREATE_CHAMBER_CHANNEL = "频道创建成功";
    }

    /// <summary>
    /// 网络线程上的提示框。
    /// </summary>
    public static class MessageBoxEx
    {
        public static void Show(string text)
        {
            // Always shows a single-button Confirmer, and nothing is returned to the caller.
            Confirmer.Show(text, ConfirmerMode.SingleButton);
        }
    }

    /// <summary>
    /// 图厅图片的切片（"行,列" → 缓存文件），供粘贴与显示。
    /// </summary>
    public static class Clipboard
    {
        public static System.Collections.Generic.Dictionary<string, string> ImageLorden { get; private set; }

        public static void SetImageLorden(System.Collections.Generic.Dictionary<string, string> pictures)
        {
            // Keeps the caller's dictionary itself, so later changes the caller makes to it show
            // here. ImageLorden stays null until this is first called.
            ImageLorden = pictures;
        }
    }
}
