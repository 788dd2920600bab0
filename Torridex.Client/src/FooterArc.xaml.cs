/*
 * Code-behind for the FooterArc user control; its constructor only loads the components declared
 * in its XAML markup.
 */
namespace Torridex.Client
{
    using System.Windows;
    using System.Windows.Controls;
    using Torridex.Client;
    using Torridex.Service.Data;

    /// <summary>
    /// FooterArc.xaml 的交互逻辑
    /// </summary>
    public partial class FooterArc : UserControl
    {
        #region -method

        /// <summary>
        /// Constructor.
        /// 构造函数。
        /// </summary>
        public FooterArc() {
            InitializeComponent();
        }
        #endregion
    }
}
