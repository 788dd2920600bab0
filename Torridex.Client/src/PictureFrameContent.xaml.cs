/*
 * Code-behind for a XAML-defined view whose constructor only loads its markup.
 */
namespace Torridex.Client {
    using Torridex.Service.Data;
    using System.Windows.Controls;

    /// <summary>
    /// PictureFrameContent.xaml 的交互逻辑
    /// </summary>
    public partial class PictureFrameContent {
        public PictureFrameContent() {
            // Named elements from the XAML exist only after this call.
            InitializeComponent();
        }
    }
}
