/*
 * Keeps one shared StringResources. Set stores the loaded dictionary and, when a WPF Application
 * exists, also merges it into the application's resources. Find and the string properties read
 * only the stored dictionary, so they all return null until Set has run.
 */
using System.Windows;

namespace Torridex.Service
{
    /// <summary>
    /// 界面字符串。App 启动时载入 Client/Resources/StringResources_CN.xaml，并并入程序资源，
    /// 使 XAML 中的 DynamicResource 与 SetResourceReference 也能找到这些键。
    /// </summary>
    public partial class StringResources
    {
        public static readonly StringResources Instance = new StringResources();

        private ResourceDictionary _dictionary;

        public void Set(ResourceDictionary dictionary)
        {
            _dictionary = dictionary;
            // Without an Application, the dictionary is still kept for Find, but XAML resource
            // lookups cannot see it.
            if (Application.Current != null)
            {
                Application.Current.Resources.MergedDictionaries.Add(dictionary);
            }
        }

        /// <summary>
        /// 按键取字符串；没有这个键时为 null。
        /// </summary>
        public string Find(string key)
        {
            // The as-cast turns a missing key or a non-string value into null.
            return _dictionary == null ? null : _dictionary[key] as string;
        }

        public string StringExceptionApplicationLocation { get { return Find("StringExceptionApplicationLocation"); } }

        public string ServerDisconnection { get { return Find("ServerDisconnection"); } }

        public string Info_Login_Attempt { get { return Find("Info_Login_Attempt"); } }

        public string Info_Login_Failure { get { return Find("Info_Login_Failure"); } }
    }
}
