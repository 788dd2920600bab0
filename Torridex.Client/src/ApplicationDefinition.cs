/*
 * Holds one shared set of theme choices: background image names plus background and foreground
 * colour lists, kept as public, mutable fields.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace Torridex.Client
{
    /// <summary>
    /// 程序定义的可选项：主题背景图（Resources/Themes/{名称}.png）、背景色和字体色。
    /// </summary>
    public class ApplicationDefinition
    {
        public static readonly ApplicationDefinition Current = new ApplicationDefinition();

        public List<string> ThemeBackgroundImageDefinition = new List<string>() { "Default", "Blue", "Green" };

        public List<Color> ThemeBackgroundColorDefinition = new List<Color>() { Colors.White, Colors.LightSteelBlue, Colors.Honeydew, Colors.MistyRose };

        public List<Color> ThemeForegroundColorDefinition = new List<Color>() { Colors.Black, Colors.DimGray, Colors.Navy, Colors.DarkRed };
    }
}
