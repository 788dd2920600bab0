/*
 * Loads a theme's Theme.xaml from this assembly as a ResourceDictionary and looks keys up in it.
 * Current loads the Default theme on first use and reuses it afterward.
 */
using System;
using System.Windows;

namespace Torridex.Client
{
    /// <summary>
    /// 当前主题的资源（Assets/Theme/{主题}/Theme.xaml）：图像和配置字符串。
    /// </summary>
    public class ThemeResourceManager
    {
        private static ThemeResourceManager _current;

        private readonly ResourceDictionary _resources;

        public ThemeResourceManager(string theme)
        {
            // The theme name is inserted into the component path; for example, "Default" gives
            // Assets/Theme/Default/Theme.xaml. A theme with no such file makes LoadComponent
            // throw.
            _resources = (ResourceDictionary)Application.LoadComponent(
                new Uri(string.Format("/Torridex.Client;component/Assets/Theme/{0}/Theme.xaml", theme), UriKind.Relative));
        }

        public static ThemeResourceManager Current
        {
            get { return _current ?? (_current = new ThemeResourceManager("Default")); }
        }

        public object FindResource(string key)
        {
            return _resources[key];
        }

        public string FindConfiguration(string key)
        {
            // Returns null when the key is missing or its value is not a string.
            return _resources[key] as string;
        }
    }
}
