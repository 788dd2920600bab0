/*
 * Opens and closes the program's single help page through WebContent under the Help instance name,
 * and Current creates one shared SingleHelp the first time it is read.
 */
using System;
using System.IO;

namespace Torridex.Client
{
    /// <summary>
    /// 唯一的帮助页：程序目录下的 Help/index.html，作为网页内容（WebContent 的 Help）显示在主窗口中。
    /// </summary>
    public class SingleHelp
    {
        private static SingleHelp _current;

        public static SingleHelp Current
        {
            get { return _current ?? (_current = new SingleHelp()); }
        }

        public void Show()
        {
            WebContent.Show(WebInstanceName.Help, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", "index.html"), 640, 480);
        }

        public void Close()
        {
            WebContent help;
            // Close only unloads an instance that WebContent still lists under "Help". If none is
            // listed, it does nothing.
            if (WebContent.InstanceList.TryGetValue("Help", out help))
            {
                help.UnloadContent();
            }
        }
    }
}
