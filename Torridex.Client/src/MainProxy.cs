/*
 * Static entry points the UI uses to reach the current Net connection and the signed-in user;
 * requests are silently skipped while Net.Current is null.
 */
namespace Torridex.Client
{
    /// <summary>
    /// 界面向服务器的请求入口（转交 Net）与当前用户的信息。
    /// </summary>
    public static class MainProxy
    {
        public static GameInterface GameInterface = new GameInterface();

        public static Servant Servant = new Servant();
    }

    public enum GameMode
    {
        Game
    }

    public class GameInterface
    {
        /// <summary>
        /// 当前登录的用户号。
        /// </summary>
        public int UserId
        {
            // Read on every access, so it follows whichever account LoginAccount.Instance holds at
            // the time.
            get { return LoginAccount.Instance.Id; }
        }

        public GameMode GameMode { get; set; }

        /// <summary>
        /// 请求所有未读消息（离线消息）。
        /// </summary>
        public void RequestAllMessageSummaries()
        {
            if (Net.Current != null)
                Net.Current.GetOfflineMessage();
        }

        /// <summary>
        /// 新加入的展厅默认归入的分类（名称与类别号）。
        /// </summary>
        public string PresetChamberJoinCategory { get; set; } = "Default";

        /// <summary>
        /// The item category starts at 0 while the name starts as "Default"; the two Get methods
        /// below just return these properties.
        /// </summary>
        public int PresetChamberJoinItemCategory { get; set; }

        public string GetPresetChamberJoinCategoryWithString()
        {
            return PresetChamberJoinCategory;
        }

        public int GetPresetChamberJoinCategoryWithItemCategory()
        {
            return PresetChamberJoinItemCategory;
        }
    }

    public class Servant
    {
        /// <summary>
        /// 请求展厅树的内容：我的展厅列表（Net.GetChamberList）。
        /// </summary>
        public void RequestChamberTree(Torridex.Service.Data.ChamberGroup root)
        {
            // Only sends the request; nothing is returned or changed here.
            if (Net.Current != null)
                Net.Current.GetChamberList();
        }
    }
}
