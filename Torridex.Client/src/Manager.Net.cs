/*
 * Keeps the client's session state on the shared Manager.m instance: the logged-in account, its
 * configuration, the current page, cached server data and a send buffer for each thread. Net code
 * writes a request's fields through Writer into ms and then sends them, and Reset empties the
 * calling thread's buffer so the next request starts clean.
 */
using System;
using System.IO;

namespace Torridex.Client
{
    /// <summary>
    /// 客户端会话：当前账户、账户配置、服务器数据缓存和发送缓冲。
    /// </summary>
    public partial class Manager
    {
        /// <summary>
        /// This is the process-wide instance that Net reaches through its m property, and all
        /// session state lives on it.
        /// </summary>
        public static Manager m = new Manager();

        /// <summary>
        /// It holds no state of its own: every read goes to LoginAccount.Instance, so replacing
        /// that instance changes what this returns.
        /// </summary>
        public LoginAccount LoginAccount { get { return LoginAccount.Instance; } }

        /// <summary>
        /// An Id of 0 means no one is logged in, and any other value, even a negative one, counts
        /// as logged in.
        /// </summary>
        public bool HasLoginAccount { get { return LoginAccount.Id != 0; } }

        public Configuration configuration = new Configuration();

        /// <summary>
        /// configuration 所属的用户号。
        /// </summary>
        public int userofconfiguration;

        public CurrentPageInformationStub CurrentPageInformationStub = new CurrentPageInformationStub();

        public BufferedData BufferedData = new BufferedData();

        /// <summary>
        /// A field initializer on a ThreadStatic field would run for one thread only, so these
        /// fields start null on every thread and the getters below create them lazily. Every
        /// Manager instance on the same thread shares them.
        /// </summary>
        [ThreadStatic]
        static MemoryStream _ms;

        [ThreadStatic]
        static BinaryWriter _writer;

        /// <summary>
        /// 发送缓冲（每个线程一个）：请求的字段写在这里，SetMessage 把它接在消息头后发出。
        /// </summary>
        public MemoryStream ms { get { return _ms ?? (_ms = new MemoryStream()); } }

        /// <summary>
        /// It wraps the same thread's ms, so everything written through it lands in that buffer. It
        /// is created once per thread and never rebound.
        /// </summary>
        public BinaryWriter Writer { get { return _writer ?? (_writer = new BinaryWriter(ms)); } }

        public void Reset()
        {
            // Truncating to zero also moves Position back to 0, so the next write starts at the
            // beginning. Buffers on other threads are untouched.
            ms.SetLength(0);
        }
    }

    /// <summary>
    /// 当前页面（设置页面时 SetContactStatus 的回复带结果）。
    /// </summary>
    public class CurrentPageInformationStub
    {
        public string CurrentPageName { get; set; }
    }

    public static class PageResource
    {
        public const string PreferenceBodyPage = "PreferenceBodyPage";
    }
}
