/*
 * Lets the user pick a main-window theme made of a background (an image or a colour) and a font
 * colour. When the control loads it fills three lists from ApplicationDefinition with image
 * thumbnails and colour swatches. Each selection handler records its pick in a field and enables
 * OK. OK copies the picks into PersonalSettings, applies them to MainWindow through the static
 * ApplyTheme and saves them once the user's settings exist. Show builds a fresh selector in a new
 * ThemeWindow every time, and Close removes whichever instance was constructed last.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Torridex.Client
{
    /// <summary>
    /// ThemeSelector.xaml 的交互逻辑
    /// </summary>
    public partial class ThemeSelector : UserControl, IWindowContent
    {
        /// <summary>
        /// The constructor overwrites this; Close and the static helpers act on the most recently
        /// constructed selector.
        /// </summary>
        public static ThemeSelector Instance;

        /// <summary>
        /// Holds either a colour string or an image name, whichever list was picked last overwrites
        /// the other.
        /// </summary>
        private string _themeBackground;
        /// <summary>
        /// Only the font list writes this. Apply reads it only while that list has a selection, so
        /// its default value is never applied.
        /// </summary>
        private Color _themeForegroundColor;

        /// <summary>
        /// Set by every selection handler and never reset; it only feeds ButtonOk.IsEnabled.
        /// </summary>
        private bool _changed;

        public ThemeSelector()
        {
            Instance = this;

            InitializeComponent();
            // 加载界面
            LoadContent();

            // 延迟加载
            this.Loaded += delegate
            {
                // 界面风格图片
                foreach (var itemString in ApplicationDefinition.Current.ThemeBackgroundImageDefinition)
                {
                    // Items are built on Loaded, so re-adding the control to the tree appends a
                    // second set of images and rectangles.
                    Image image = new Image();
                    // The pack URI names a .png resource in the Torridex.Client assembly.
                    // ApplyTheme builds the same path, so each image definition must match a
                    // resource file name.
                    image.Source = new BitmapImage(new Uri("pack://application:,,,/Torridex.Client;component/Resources/Themes/" + itemString + ".png"));
                    image.Width = 78;
                    image.Height = 48;
                    image.Stretch = Stretch.UniformToFill;
                    this.ThemeBackgroundImageList.Items.Add(image);
                }
                // 界面风格颜色
                foreach (Color itemString in ApplicationDefinition.Current.ThemeBackgroundColorDefinition)
                {
                    Rectangle rec = new Rectangle();
                    // Each swatch gets its own brush, which CreateColor later writes into by
                    // position.
                    rec.Fill = new SolidColorBrush(itemString);
                    rec.Width = 78;
                    rec.Height = 20;
                    rec.Margin = new Thickness(0);
                    rec.HorizontalAlignment = HorizontalAlignment.Stretch;
                    rec.VerticalAlignment = VerticalAlignment.Top;
                    this.ThemeBackgroundColorList.Items.Add(rec);
                }
                // 界面字体色
                foreach (Color itemString in ApplicationDefinition.Current.ThemeForegroundColorDefinition)
                {
                    Rectangle rec = new Rectangle();
                    rec.Fill = new SolidColorBrush(itemString);
                    rec.Width = 78;
                    rec.Height = 20;
                    rec.Margin = new Thickness(0);
                    rec.HorizontalAlignment = HorizontalAlignment.Stretch;
                    rec.VerticalAlignment = VerticalAlignment.Top;
                    this.ThemeFontColorList.Items.Add(rec);
                }
                // create color
                CreateColor();
            };

            // 事件侦听

            // 界面字体色
            this.ThemeFontColorList.SelectionChanged += ThemeFontColorList_SelectionChanged;

            // 界面背景色
            this.ThemeBackgroundColorList.SelectionChanged += ThemeBackgroundColorList_SelectionChanged;

            // 界面风格图
            this.ThemeBackgroundImageList.SelectionChanged += ThemeBackgroundImageList_SelectionChanged;

            this.ButtonCancel.Click += ButtonCancel_Click;
            this.ButtonOk.Click += ButtonOk_Click;
        }

        private void CreateColor()
        {
            // Indexes the list by item position, so the font list must hold no more items than
            // ThemeForegroundColorDefinition; a second Loaded run would exceed it.
            List<Color> list = ApplicationDefinition.Current.ThemeForegroundColorDefinition;
            int i = 0;
            foreach (var item in this.ThemeFontColorList.Items)
            {
                // The list holds only the Rectangles added in Loaded, so the `as` cast does not
                // yield null here.
                Rectangle rec = item as Rectangle;
                ((SolidColorBrush)rec.Fill).Color = list[i];

                i++;
            }
        }

        #region 事件
        private void ThemeFontColorList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when the selection is cleared, which makes this indexer throw.
            _themeForegroundColor = ApplicationDefinition.Current.ThemeForegroundColorDefinition[this.ThemeFontColorList.SelectedIndex];
            _changed = true;
            // OK stays enabled once any list changes; picking the original value again does not
            // reset it.
            this.ButtonOk.IsEnabled = _changed;

            Graphics.AudioManager.Singleton.uiSoundSound("鼠标_按下");
        }

        private void ThemeBackgroundColorList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Stores the colour's text form in the same field used for image names.
            _themeBackground = ApplicationDefinition.Current.ThemeBackgroundColorDefinition[this.ThemeBackgroundColorList.SelectedIndex].ToString();

            _changed = true;
            this.ButtonOk.IsEnabled = _changed;

            Graphics.AudioManager.Singleton.uiSoundSound("鼠标_按下");
        }

        private void ThemeBackgroundImageList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // An image name shares _themeBackground with colours. ApplyTheme tells them apart
            // because Color.ToString gives "#AARRGGBB", so an image name must not start with '#'.
            _themeBackground = ApplicationDefinition.Current.ThemeBackgroundImageDefinition[this.ThemeBackgroundImageList.SelectedIndex];

            _changed = true;
            this.ButtonOk.IsEnabled = _changed;

            Graphics.AudioManager.Singleton.uiSoundSound("鼠标_按下");
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {

            // Apply must run before Close. Cancel skips it, so the recorded picks are simply
            // dropped with the control.
            Apply();

            Close();
        }

        private void Apply()
        {
            // 只保存、应用改动过的一项：背景（颜色或图片名）和字体色；登录前只应用，不保存
            PersonalSettings settings = AppData.PersonalSettings ?? new PersonalSettings();
            // Null when neither background list was used, which keeps the background already in
            // settings.
            if (_themeBackground != null)
                settings.ThemeBackground = _themeBackground;
            // The selection index is checked rather than the field, because a Color has no null to
            // mark "not chosen".
            if (this.ThemeFontColorList.SelectedIndex >= 0)
                settings.ThemeForeground = _themeForegroundColor;
            ApplyTheme(settings);
            // The saved file's path comes from the logged-in account's name, so this branch needs
            // LoginAccount.Instance to be set.
            if (AppData.PersonalSettings != null)
                settings.Save(PersonalSettings.GetPath(LoginAccount.Instance.LoginName));
        }

        /// <summary>
        /// 把个人设置中的主题用到主窗口：背景是颜色（"#AARRGGBB"）或 Resources/Themes 中的图片名。
        /// </summary>
        public static void ApplyTheme(PersonalSettings settings)
        {
            // A null or empty background leaves MainWindow's current background as it is.
            if (!string.IsNullOrEmpty(settings.ThemeBackground))
            {
                // ColorConverter.ConvertFromString parses the "#AARRGGBB" text written by the
                // colour list and throws on malformed text.
                if (settings.ThemeBackground.StartsWith("#"))
                    MainWindow.Instance.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(settings.ThemeBackground));
                else
                {
                    MainWindow.Instance.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Torridex.Client;component/Resources/Themes/" + settings.ThemeBackground + ".png"))) { Stretch = Stretch.UniformToFill };
                    // 主题目录中的主窗口背景（Assets/Theme/<名>/MainWindow.xaml）或视频（.mp4）
                    MainWindow.Instance.SetThemeBackground(settings.ThemeBackground);
                }
            }
            // default(Color) is transparent black (all channels 0) and counts as "unset", so that
            // exact colour can never be applied as the font colour.
            if (settings.ThemeForeground != default(Color))
                MainWindow.Instance.SetThemeForeground(settings.ThemeForeground);
        }
        #endregion

        #region IWindow

        /// <summary>
        /// Assumes the hosting window is a ThemeWindow, as Show creates; any other host makes the
        /// cast throw.
        /// </summary>
        private static void Close()
        {
            ((ThemeWindow)Window.GetWindow(ThemeSelector.Instance)).CloseWindow(ThemeSelector.Instance);
        }

        public static void Show()
        {
            // 每次新建：列表项在 Loaded 时加入，重用旧的选择器会重复加入
            ThemeWindow window = new ThemeWindow() { Title = "主题" };
            // A new selector is built every time, and its constructor repoints Instance, so Close
            // targets this one.
            window.ShowWindow(new ThemeSelector());
            window.Show();
        }

        public void LoadContent()
        {
        }

        public void UnloadContent()
        {
        }
        #endregion
    }
}
