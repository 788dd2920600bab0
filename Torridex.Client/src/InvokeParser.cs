/*
 * Handles a JSON call from web content. Parse reads the method name, matches it
 * case-insensitively, dispatches it to the network client or to dialog and window helpers, and
 * hands back a JSON reply through returnJson. Only getclientconfig and getonlinetime produce a
 * reply; every other method, including unknown ones, leaves returnJson empty. instanceName and url
 * identify the calling web content for showwindow and verifysession.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using Torridex.Service.Data;
using Torridex.Renderer;
using Microsoft.Win32;
using Donews;

namespace Torridex.Client
{
    public static class InvokeParser
    {
        public static void Parse(string json, string instanceName, string url, ref string returnJson)
        {
            // Arguments are read as dynamic members named as in the request JSON; an unparsable
            // number in the int.Parse branches throws out of Parse.
            dynamic request = DynamicJsonParser.ParseJson(json);
            string method = request.method;
            string result = string.Empty;
            switch (method.ToLower())
            {
                case "getclientconfig":
                    // A hand-built reply with four string fields, for example "geny":"current" and
                    // "gbuzzLogOn":"1" when the runtime mode is Current and the password is
                    // remembered; any other mode gives "future".
                    result = "{\"geny\":\"" + (Torridex.Client.Core.BasePathDefiner.GetRuntimeMode() == Torridex.Client.Core.RuntimeMode.Current ? "current" : "future") + "\",\"gbuzzLogOn\":\"" + (LoginAccount.Instance.IsRememberPassword ? "1" : "0") + "\",\"gbuzzApp\":\"fair\",\"hallDir\":\"birmingham\"}";
                    break;
                case "getonlinetime":
                    result = GetOnlineTimeHandle();
                    break;
                case "openchamber":
                    Net.Current.RequestEnterChamber(Convert.ToInt32(request.geny));
                    break;
                case "showwindow":
                    int width = 0;
                    int height = 0;
                    // TryParse leaves 0 on bad text, so a size such as "abc" becomes 0 instead of
                    // throwing.
                    int.TryParse(request.mrngiuwehnabd.ToString(), out width);
                    int.TryParse(request.dfewsode.ToString(), out height);
                    ShowWindowHandle(instanceName, request.mckdiien.ToString(), request.iokdiifj.ToString(), width, height);
                    break;
                case "opencontactprofile":
                    OpenContactProfileHandle(int.Parse(request.iokdiyr.ToString()));
                    break;
                case "addcontactrequest":
                    AddContactRequestHandle(int.Parse(request.idj.ToString()), request.j.ToString(), request.k.ToString());
                    break;
                case "enterchamber":
                    EnterChamberHandle(int.Parse(request.n.ToString()));
                    break;
                case "verifysession":
                    VerifySessionHandle(instanceName, url);
                    break;
                case "showmessage":
                    // ghwn is cast to int and then to ConfirmerMode: 0 gives one button and 1
                    // gives two.
                    ShowMessageHandle(request.fraoimn.ToString(), (int)request.ghwn);
                    break;
                default:
                    break;
            }
            // Stays empty unless a case above assigned result.
            returnJson = result;
        }

        /// <summary>
        /// 获取在线时长
        /// </summary>
        /// <returns></returns>
        private static string GetOnlineTimeHandle()
        {
            // Elapsed time since the account signed in, in TimeSpan's default format, e.g.
            // "01:02:03".
            TimeSpan ts = DateTime.Now - LoginAccount.Instance.LastTime;
            return ts.ToString();
        }

        /// <summary>
        /// 显示窗口
        /// </summary>
        private static void ShowWindowHandle(string instanceName, string title, string url, int width, int height)
        {
            // The main window's size is used only when both sides are -1; a single -1 passes
            // through unchanged.
            if (width.Equals(-1) && height.Equals(-1))
            {
                width = (int)MainWindow.Instance.ActualWidth;
                height = (int)MainWindow.Instance.ActualHeight;
            }
            WebContent.Show(instanceName, title, url, width, height);
        }

        /// <summary>
        /// 查看个人资料
        /// </summary>
        private static void OpenContactProfileHandle(int userId)
        {
            // 资料由服务器返回后交给界面
            Net.Current.GetContactProfile(userId);
        }

        /// <summary>
        /// 发送添加好友请求
        /// </summary>
        private static void AddContactRequestHandle(int userId, string email, string name)
        {
            // The signed-in account is the asker and the given user is the answerer.
            Net.Current.AddContact(AddContactState.Request, new AddContactData { AskerId = LoginAccount.Instance.Id, AskerName = LoginAccount.Instance.NickName, AnswerId = userId, AnswerName = name });
        }

        /// <summary>
        /// 进入场景
        /// </summary>
        private static void EnterChamberHandle(int chamberId)
        {
            Net.Current.EnterChamber(chamberId);
        }

        private static string UrlEncode(string url)
        {
            string ans = null;
            foreach (char c in url)
            {
                if ((c < 48) || (57 < c && c < 65) || (90 < c && c < 97) || 122 < c)
                    ans += "%" + ((int)c).ToString("X2");
                else
                    ans += c;
            }
            return ans;
        }

        /// <summary>
        /// 验证session
        /// </summary>
        private static void VerifySessionHandle(string instanceName, string url)
        {
            // 网页要求重新验证：以当前的登录状态重新载入这个网页（同一地址时 WebContent.Navigate 先清空再载入）
            WebContent.Navigate(instanceName, url);
        }

        private static void ShowMessageHandle(string text, int dialogMode)
        {
            Confirmer.Show(text, (ConfirmerMode)dialogMode);
        }
    }
}
