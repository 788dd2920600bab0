/*
 * ThemeBase records a window mode. ThemeManager keeps one ThemeWindowProperties per window type,
 * creates it with all-NaN geometry on the first request, and hands the same object to every later
 * caller for that type.
 */
using System;
using System.Collections.Generic;
using System.Windows;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace Torridex.Client
{
    /// <summary>
    /// 窗口的主题设置。
    /// </summary>
    public class ThemeBase
    {
        /// <summary>
        /// Mode is fixed here, and the private setter keeps it unchanged afterward.
        /// </summary>
        public ThemeBase(ThemeWindowMode mode)
        {
            Mode = mode;
        }

        public ThemeWindowMode Mode { get; private set; }

        /// <summary>
        /// 由主窗口管理的窗口置顶显示。
        /// </summary>
        public bool MainWindowManaged { get; set; }
    }

    /// <summary>
    /// 一类窗口的位置、大小和最大化状态。NaN 表示由窗口自己决定。
    /// </summary>
    public class ThemeWindowProperties
    {
        public double Left = double.NaN;
        public double Top = double.NaN;
        public double Width = double.NaN;
        public double Height = double.NaN;
        public bool IsMaximize;
    }

    /// <summary>
    /// 按窗口类型保存各窗口的位置。
    /// </summary>
    public static class ThemeManager
    {
        private static readonly Dictionary<Type, ThemeWindowProperties> _properties = new Dictionary<Type, ThemeWindowProperties>();

        public static ThemeWindowProperties ThemeWindowProperties(Type windowType)
        {
            ThemeWindowProperties properties;
            // Returns the same instance for a type on every call, so field changes made by one
            // caller are seen by all later ones for the rest of the process.
            if (!_properties.TryGetValue(windowType, out properties))
            {
                properties = new ThemeWindowProperties();
                _properties.Add(windowType, properties);
            }
            return properties;
        }
    }
}
