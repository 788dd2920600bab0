/*
 * Manages the close path, title-bar buttons and template parts of a window that hosts
 * IWindowContent. A close is refused while AllowClose is false, unless CloseWindow has set its
 * flag first. The minimize and maximize switches map directly onto CanMinimize and CanMaximize.
 * Template-part lookups force initialization and template application first, so they work on
 * windows that were built in code and have not been shown yet.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Torridex.Client
{
    /// <summary>
    /// 承载一个窗体内容（IWindowContent）的主题窗口：ShowWindow 放入并加载内容，之后由调用者
    /// Show 或 ShowDialog；窗口关闭时卸载内容。
    /// </summary>
    public class ThemeWindow : ThemeWindowBase
    {
        public ThemeWindow()
        {
            // By default the window sizes to its content and cannot maximize; callers can turn
            // maximize back on through ShowMaxBox or HideButtons.
            SizeToContent = SizeToContent.WidthAndHeight;
            CanMaximize = false;
            Closed += (sender, e) =>
            {
                // Content is read before it is cleared, so UnloadContent still reaches the hosted
                // object after it has been detached from this window.
                IWindowContent content = Content as IWindowContent;
                // 内容可再放入新的窗口
                Content = null;
                if (content != null)
                    content.UnloadContent();
            };
        }

        /// <summary>
        /// 窗口边框（阴影）颜色。
        /// </summary>
        public ThemeWindow(SolidColorBrush shadow)
            : this()
        {
            BorderBrush = shadow;
        }

        private bool _allowClose = true;
        /// <summary>
        /// CloseWindow sets this just before calling Close, so OnClosing lets that close through
        /// even when AllowClose is false.
        /// </summary>
        private bool _closingByContent;

        /// <summary>
        /// 为 false 时窗口不能从标题栏或 Alt+F4 关闭，只能由内容（CloseWindow）关闭。
        /// </summary>
        public bool AllowClose
        {
            get { return _allowClose; }
            set { _allowClose = value; }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Cancel is set before the base call, so Closing handlers already see it as true; they
            // can still change it.
            if (!_allowClose && !_closingByContent)
                e.Cancel = true;
            base.OnClosing(e);
        }

        /// <summary>
        /// 标题栏是否显示图标（本主题的标题栏不显示图标）。
        /// </summary>
        public bool ShowIcon { get; set; }

        public bool ShowMaxBox
        {
            get { return CanMaximize; }
            set { CanMaximize = value; }
        }

        public bool ShowMinBox
        {
            get { return CanMinimize; }
            set { CanMinimize = value; }
        }

        /// <summary>
        /// 隐藏标题栏的最小化、最大化按钮。
        /// </summary>
        public bool HideButtons
        {
            get { return !CanMinimize && !CanMaximize; }
            // Setting true turns both buttons off and setting false turns both on. Reading it
            // gives true only when neither button is allowed.
            set { CanMinimize = CanMaximize = !value; }
        }

        public UIElement ShowMinimizeIcon
        {
            get { return TemplatePart("PART_Minimize") as UIElement; }
        }

        public UIElement ShowMaximizeIcon
        {
            get { return TemplatePart("PART_Maximize") as UIElement; }
        }

        public FrameworkElement TitlePanel
        {
            get { return TemplatePart("PART_TitleSection") as FrameworkElement; }
        }

        /// <summary>
        /// 模板最外层的边框。
        /// </summary>
        public Border Border
        {
            get
            {
                TemplatePart("PART_LayoutRoot");
                // The call above only ensures the template has been applied. The border is taken
                // as the window's first visual child, and the result is null when there is no
                // child or that child is not a Border.
                return VisualTreeHelper.GetChildrenCount(this) > 0 ? VisualTreeHelper.GetChild(this, 0) as Border : null;
            }
        }

        private object TemplatePart(string name)
        {
            // 代码建的窗口在放入内容或显示之前还没有取主题样式（模板），这里先完成初始化
            if (!IsInitialized)
            {
                BeginInit();
                EndInit();
            }
            ApplyTemplate();
            // Returns null when the template has no part with this name, so the part properties
            // above return null too.
            return GetTemplateChild(name);
        }

        /// <summary>
        /// 放入内容并加载；窗口由调用者 Show 或 ShowDialog。
        /// </summary>
        internal void ShowWindow(IWindowContent content)
        {
            if (content == null)
                return;
            // Content is reassigned only when it differs, so calling again with the same content
            // leaves it in place. LoadContent still runs on every call.
            if (Content != content)
            {
                Content = content;
            }
            content.LoadContent();
        }

        /// <summary>
        /// 关闭窗口（内容在 Closed 中卸载）。
        /// </summary>
        internal void CloseWindow(IWindowContent content)
        {
            // Sets the flag before Close so that OnClosing does not cancel this close.
            _closingByContent = true;
            Close();
        }

        /// <summary>
        /// 作为对话框：不能缩放，没有最小化、最大化。
        /// </summary>
        public static void ChangeShape(UserControl content, ThemeWindow window)
        {
            // Turns off resizing and, through HideButtons, both title-bar buttons of the given
            // window.
            window.CanResize = false;
            window.HideButtons = true;
        }

        public void HideMenusButton()
        {
            HideButtons = true;
        }

        /// <summary>
        /// 元素所在的主题窗口。
        /// </summary>
        public static ThemeWindow GetCurrentAccessWindow(DependencyObject element)
        {
            // Returns null when the element is not in a window or its window is not a ThemeWindow.
            return Window.GetWindow(element) as ThemeWindow;
        }

        /// <summary>
        /// 关闭以本窗口弹出的附属面板（窗口本身）。
        /// </summary>
        public void CloseAccessoryPanel()
        {
            // Goes through OnClosing like a title-bar close, so it is cancelled while AllowClose
            // is false.
            Close();
        }
    }
}
