/*
 * A user control whose only code loads its XAML layout in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Torridex.Client
{
    public partial class PopupVideoControllerContent : UserControl
    {
        public PopupVideoControllerContent()
        {
            InitializeComponent();
        }
    }
}
