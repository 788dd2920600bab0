/*
 * Builds the panel shown for a frame in the scene: a bold title, a wrapping description, a media
 * element and a border to hold a web browser, with open and import buttons below. The media, the
 * browser border and both buttons start collapsed. Each part is exposed as a property so that
 * other code can fill it and show it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Torridex.Client
{
    /// <summary>
    /// 场景上弹出的相框内容：标题、说明、图片或网页的位置，打开与导入图片的按钮。
    /// </summary>
    public class ChamberContent : Grid
    {
        /// <summary>
        /// The scene may be null, as it is when the chamber window creates this panel for its
        /// renderer.
        /// </summary>
        public ChamberContent(ChamberScene scene)
        {
            Scene = scene;
            TextBlockPictureTitle = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(4) };
            TextBlockPictureDescription = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4) };
            MediaElement = new MediaElement { Visibility = Visibility.Collapsed };
            WebBrowserContainer = new Border { Visibility = Visibility.Collapsed };
            ButtonPictureOpen = new Button { Content = "打开", Visibility = Visibility.Collapsed, Margin = new Thickness(4) };
            ButtonPictureDownload = new Button { Content = "导入图片", Visibility = Visibility.Collapsed, Margin = new Thickness(4) };

            // The two buttons sit side by side in one row under the other parts.
            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            buttons.Children.Add(ButtonPictureOpen);
            buttons.Children.Add(ButtonPictureDownload);
            var panel = new StackPanel();
            panel.Children.Add(TextBlockPictureTitle);
            panel.Children.Add(TextBlockPictureDescription);
            panel.Children.Add(MediaElement);
            panel.Children.Add(WebBrowserContainer);
            panel.Children.Add(buttons);
            Children.Add(panel);
        }

        public ChamberScene Scene { get; private set; }

        public TextBlock TextBlockPictureTitle { get; private set; }

        public TextBlock TextBlockPictureDescription { get; private set; }

        public MediaElement MediaElement { get; private set; }

        public Border WebBrowserContainer { get; private set; }

        public Button ButtonPictureOpen { get; private set; }

        public Button ButtonPictureDownload { get; private set; }
    }
}
