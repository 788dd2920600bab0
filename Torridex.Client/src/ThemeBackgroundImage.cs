namespace Torridex.Client {
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Media;
    using Torridex.Service.Data;

    /// <summary>
    /// 背景图片
    /// </summary>
    class ThemeBackgroundImage {
        /// <summary>
        /// 路径
        /// </summary>
        public string Path { get; set; }
    }
}
