/*
 * Exposes the chamber list control and builds the list box of recently visited chambers, whose
 * items come from a collection stored as its data context.
 */
using System.Windows.Controls;
using System.Windows.Data;
using Torridex.Service.Data;
using Torridex.WpfUI;

namespace Torridex.Client
{
    /// <summary>
    /// 主窗口中的聊天室列表与最近访问的聊天室列表。
    /// </summary>
    public partial class MainWindow
    {
        private readonly ChamberListUserControl _chamberListUserControl = new ChamberListUserControl();

        public ChamberListUserControl ChamberListUserControl
        {
            get { return _chamberListUserControl; }
        }

        /// <summary>
        /// 最近访问的聊天室；数据上下文为其列表（RangeObservableCollection&lt;ChamberView&gt;）。第一次用到时创建。
        /// </summary>
        public ListBox ChamberLastVisistedListUserControl { get; private set; }

        public void SetChamberLastVisistedListUserControl()
        {
            ChamberLastVisistedListUserControl = new ListBox { DisplayMemberPath = "Name", DataContext = new RangeObservableCollection<ChamberView>() };
            // An empty Binding binds ItemsSource to the DataContext itself, so changes to the
            // collection show as items, each labelled by its Name; calling this method again
            // replaces both the control and the collection.
            ChamberLastVisistedListUserControl.SetBinding(ItemsControl.ItemsSourceProperty, new Binding());
        }
    }
}
