/*
 * Code-behind for the ChamberGroupItem markup; its constructor only loads the components declared
 * in XAML.
 */
namespace Torridex.Client
{
    using System.Windows;
    using System.Windows.Controls;
    using Torridex.Service.Data;

    /// <summary>
    /// ChamberGroupItem.xaml 的交互逻辑
    /// </summary>
    public partial class ChamberGroupItem
    {
        #region ^method

        /// <summary>
        /// 构造函数.
        /// </summary>
        public ChamberGroupItem() {
            InitializeComponent();
        }

        #endregion
    }
}
