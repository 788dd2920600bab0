using System;
using System.Windows;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// 申请加入聊天室。
    /// </summary>
    public static class PetitionManager
    {
        /// <summary>
        /// 把申请理由发给服务器（Net.ChamberPetition）。服务器的回复以系统消息到来
        /// （Net.ChamberPetitionHandle：已提交 / 已是管理员），completed 在界面线程上以其文字调用一次。
        /// </summary>
        public static void Submit(ChamberView cv, string reason, Action<string> completed)
        {
            Action<uint, string> replied = null;
            replied = (code, text) =>
            {
                Net.SystemMessageRaised -= replied;
                Application.Current.Dispatcher.BeginInvoke(completed, text);
            };
            Net.SystemMessageRaised += replied;
            Net.Current.ChamberPetition(cv.ID, reason);
        }
    }
}
