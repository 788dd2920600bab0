/*
 * Dialog content for choosing the chat message font, size, italic, bold and one of ten preset
 * colors. Show creates it, runs Initialize to load the saved style (or a default) into the
 * controls, and opens it modally. The OK handler writes the controls back into the same style
 * object and stores it in personal settings. When an account is logged in, it saves only if
 * something changed and raises the actor color event only for a color change. Colors are compared
 * as "#RRGGBB" strings.
 */
namespace Torridex.Client
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Markup;
    using System.Windows.Media;

    /// <summary>
    /// TextContentStyleSelector.xaml 的交互逻辑
    /// </summary>
    public partial class TextContentStyleSelector
    {
        /// <summary>
        /// The style being edited; this same instance is written back to PersonalSettings on OK.
        /// </summary>
        private TextContentStyle _tcs;
        /// <summary>
        /// The highlighted color block. It stays null until a saved color matches or the user
        /// clicks one.
        /// </summary>
        private Border _selectedColorBlock;

        #region Method

        public TextContentStyleSelector() {
            InitializeComponent();
        }

        /// <summary>
        /// Initialize.
        /// 初始化。
        /// </summary>
        public void Initialize() {
            _tcs = AppData.PersonalSettings.MessageTextContentStyle ?? new TextContentStyle();

            // 颜色块：常用色
            foreach (var color in new[] { Colors.Black, Colors.DimGray, Colors.Red, Colors.OrangeRed, Colors.Orange, Colors.Green, Colors.Teal, Colors.Blue, Colors.Purple, Colors.DeepPink }) {
                // Each call adds ten more blocks to ColorContainer; Show calls Initialize once per
                // new selector.
                CreateColor(color);
            }

            // The first entries are preselected so the OK handler has a selection even when
            // nothing saved matches.
            EditFontFamily.SelectedIndex = 0;
            EditFontSize.SelectedIndex = 0;

            if (_tcs == null) {
                return;
            }
            
            // fontFamily
            var fontFamily = GetFontFamily(_tcs);
            // A style without a font name gets a parameterless FontFamily whose Source is null, so
            // the system message font is used instead.
            if (fontFamily.Source == null) {
                // 从重置过的 _tcs 获取的 fontFamily 可能为 null
                fontFamily = SystemFonts.MessageFontFamily;
            }
            foreach (object item in EditFontFamily.Items) {
                var font = item as FontFamily;
                // A font matches only if both its Source and its zh-CN family name are equal.
                if (font.Source == fontFamily.Source
                    && font.FamilyNames[XmlLanguage.GetLanguage("zh-CN")]
                    == fontFamily.FamilyNames[XmlLanguage.GetLanguage("zh-CN")]) {
                    EditFontFamily.SelectedItem = item;
                    break;
                }
            }
            
            // fontSize
            var fontSize = ((int)_tcs.FontSize).ToString();
            foreach (object item in EditFontSize.Items) {
                if ((string)((ComboBoxItem)item).Content == fontSize) {
                    EditFontSize.SelectedItem = item;
                    break;
                }
            }

            // fontItalic
            if (_tcs.FontItalic) {
                ButtonFontStyle.IsChecked = true;
            }

            // fontBold
            if (_tcs.FontBold) {
                ButtonFontWeight.IsChecked = true;
            }

            // foreground
            foreach (UIElement element in ColorContainer.Children) {
                var colorBlock = element as Border;
                var color = ((SolidColorBrush)colorBlock.Background).Color;
                // Color.ToString gives "#AARRGGBB", and dropping "#FF" turns opaque colors into
                // "#RRGGBB". For example, Red "#FFFF0000" becomes "#FF0000".
                if (color.ToString().Replace("#FF", "#") == _tcs.Foreground) {
                    SetColorBlock(colorBlock);
                    _selectedColorBlock = colorBlock;
                    break;
                }
            }
        }

        #region Window Events

        private void ButtonOk_Click(object sender, RoutedEventArgs e) {
            // fontFamily
            var fontFamily = (FontFamily)EditFontFamily.SelectedValue;

            // fontSize
            var fontSize = (string)((ComboBoxItem)EditFontSize.SelectedItem).Content;

            // fontItalic
            var fontItalic = FontStyles.Normal;
            if (ButtonFontStyle.IsChecked == true) {
                fontItalic = FontStyles.Italic;
            }

            // fontBold
            var fontBold = FontWeights.Normal;
            if (ButtonFontWeight.IsChecked == true) {
                fontBold = FontWeights.Bold;
            }

            // foreground
            var foreground = _tcs.Foreground;
            if (_selectedColorBlock != null) {
                var color = ((SolidColorBrush)_selectedColorBlock.Background).Color;
                foreground = color.ToString().Replace("#FF", "#");
            }

            // change
            var colorChanged = _tcs.Foreground != foreground;
            // Must be computed before the assignments below, which overwrite the old values it
            // compares against.
            var styleChanged
                = (GetFontFamily(_tcs).Source != fontFamily.Source)
                || (GetFontFamily(_tcs).FamilyNames[XmlLanguage.GetLanguage("zh-CN")]
                    != fontFamily.FamilyNames[XmlLanguage.GetLanguage("zh-CN")])
                || (_tcs.FontSize != double.Parse(fontSize))
                || (_tcs.FontItalic != (fontItalic == FontStyles.Italic))
                || (_tcs.FontBold != (fontBold == FontWeights.Bold));

            // Only the font's Source is stored, not its localized names.
            _tcs.FontFamily = fontFamily.Source;
            _tcs.FontSize = double.Parse(fontSize);
            _tcs.FontItalic = fontItalic == FontStyles.Italic;
            _tcs.FontBold = fontBold == FontWeights.Bold;
            _tcs.Foreground = foreground;

            AppData.PersonalSettings.MessageTextContentStyle = _tcs;

            // Settings are updated in memory in every case, but they are saved to disk and the
            // color event is raised only with a logged-in account.
            if (Manager.m.HasLoginAccount) {
                if (styleChanged || colorChanged) {
                    AppData.PersonalSettings.Save(PersonalSettings.GetPath(LoginAccount.Instance.LoginName));
                }
                if (colorChanged) {
                    // The "#RRGGBB" text is parsed back into a Color for the event.
                    AppEvents.OnSetActorColor?.Invoke(LoginAccount.Instance.LoginName, (Color)ColorConverter.ConvertFromString(_tcs.Foreground));
                }
            }

            Window.GetWindow(this).Close();
        }

        #endregion

        #region Color Selector

        private void CreateColor(Color originColor) {
            // 创建用户自定义颜色
            var colorBlock = new Border {
                Width = 25,
                Height = 25,
                Background = new SolidColorBrush(originColor)
            };

            #region Events

            // Hovering gives any block a blue-violet border, including the selected one.
            colorBlock.MouseEnter += (sender, e) => {
                ((Border)sender).BorderBrush = Brushes.BlueViolet;
            };
            // On leave the border is restored to light gray, except on the selected block.
            colorBlock.MouseLeave += (sender, e) => {
                if (_selectedColorBlock != sender) {
                    ((Border)sender).BorderBrush = Brushes.LightGray;
                }
            };
            // Clicking another block unmarks the old one, which may be null, and marks the new
            // one.
            colorBlock.MouseDown += (sender, e) => {
                var block = (Border)sender;
                if (_selectedColorBlock != block) {
                    UnsetColorBlock(_selectedColorBlock);
                    SetColorBlock(block);
                    _selectedColorBlock = block;
                }
            };

            #endregion

            ColorContainer.Children.Add(colorBlock);
            // Each preset color's ARGB text is also appended to the user folder's color record.
            QuickstartCreateColor.AppendColor(AppPath.User, originColor.ToString());
        }

        /// <summary>
        /// Selected blocks get a 2-pixel orange border; UnsetColorBlock restores a 1-pixel light
        /// gray one.
        /// </summary>
        private static void SetColorBlock(Border colorBlock) {
            colorBlock.BorderBrush = Brushes.Orange;
            colorBlock.BorderThickness = new Thickness(2);
        }

        private static void UnsetColorBlock(Border colorBlock) {
            if (colorBlock == null) {
                return;
            }

            colorBlock.BorderBrush = Brushes.LightGray;
            colorBlock.BorderThickness = new Thickness(1);
        }

        #endregion

        private FontFamily GetLocalizedFontFamily(FontFamily font) {
            return new FontFamily(font.Source);
        }

        /// <summary>
        /// 样式的字体（没有字体名时 Source 为 null）。
        /// </summary>
        private static FontFamily GetFontFamily(TextContentStyle tcs) {
            // With no font name, the parameterless FontFamily is returned, whose Source is null;
            // Initialize checks for this.
            return tcs.FontFamily == null ? new FontFamily() : new FontFamily(tcs.FontFamily);
        }

        /// <summary>
        /// Show window.
        /// 显示窗口。
        /// </summary>
        public static void Show(DependencyObject caller) {
            var selector = new TextContentStyleSelector();
            selector.Initialize();
            var window = new ThemeWindow {
                Owner = Window.GetWindow(caller),
                Content = selector
            };
            // ShowDialog blocks until the OK handler or the user closes the window.
            window.ShowDialog();
        }
        #endregion
    }
}
