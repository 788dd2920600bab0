/*
 * Shows the channels of one chamber in a list box, inside a window that registers itself in
 * AppCore.Store while it is open. SetItemSource records which chamber is shown and copies that
 * chamber's channels from ChamberManager.ChamberDataList into the list's own Channels collection.
 * ChamberChannelListManager then adds or removes items in that same collection. The refresh calls
 * redraw the rows so that values such as online counts are read again, and the overload that takes
 * a chamber ID acts only when that chamber is the one shown.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// 聊天室频道窗口（登记在 AppCore 的 CoreKey.ChamberChannel 下）：所选聊天室的频道列表。
    /// </summary>
    public class ChamberChannelWindow : ThemeWindow
    {
        public ChamberChannelWindow()
        {
            // The list is built first because the list manager keeps a reference to it.
            ChamberChannelUserControl = new ChamberChannelUserControl(this);
            ChamberManager = new ChamberChannelListManager(ChamberChannelUserControl);
            Content = ChamberChannelUserControl;
            // 频道窗口登记在 AppCore，关闭时去掉
            AppCore.Store[CoreKey.ChamberChannel] = this;
            // The assignment above replaces any window already stored under this key.
            Closed += (sender, e) => AppCore.Store.Remove(CoreKey.ChamberChannel);
        }

        /// <summary>
        /// 列出频道的聊天室。
        /// </summary>
        public ChamberView SelectedChannelView { get; set; }

        public ChamberChannelUserControl ChamberChannelUserControl { get; private set; }

        public ChamberChannelListManager ChamberManager { get; private set; }

        /// <summary>
        /// 频道的上移、下移按钮回到初始状态（没有选中的频道）。
        /// </summary>
        public void SetMoveButtonInit()
        {
            ChamberChannelUserControl.SelectedItem = null;
        }
    }

    /// <summary>
    /// 频道列表。
    /// </summary>
    public class ChamberChannelUserControl : ListBox
    {
        private readonly ChamberChannelWindow _window;

        public ChamberChannelUserControl(ChamberChannelWindow window)
        {
            _window = window;
            DisplayMemberPath = "Name";
            ItemsSource = Channels;
        }

        public readonly ObservableCollection<ChamberChannel> Channels = new ObservableCollection<ChamberChannel>();

        /// <summary>
        /// 列出这个聊天室的频道（打开了的聊天室取其频道列表）。
        /// </summary>
        public void SetItemSource(ChamberView cv)
        {
            // Set before the list is filled so that RefreshOnlineNumber(int) can compare against
            // this chamber.
            _window.SelectedChannelView = cv;
            // The list is emptied even when the chamber has no data or no channel source, which
            // leaves it blank.
            Channels.Clear();
            ChamberData cd;
            if (Torridex.Client.ChamberManager.ChamberDataList.TryGetValue(cv.ID, out cd) && cd.ChannelViewerSource != null)
            {
                // Items are copied into Channels, so later changes to the membership of
                // ChannelViewerSource do not show here; adds and removes go through
                // ChamberChannelListManager instead.
                foreach (ChamberChannel channel in cd.ChannelViewerSource)
                    Channels.Add(channel);
            }
        }

        /// <summary>
        /// 重新显示各频道的在线人数。
        /// </summary>
        public void RefreshOnlineNumber()
        {
            // Items.Refresh regenerates the rows from the current items, which re-reads values
            // such as online counts.
            Items.Refresh();
        }

        public void RefreshOnlineNumber(int chamberId)
        {
            if (_window.SelectedChannelView != null && _window.SelectedChannelView.ID == chamberId)
                Items.Refresh();
        }
    }

    /// <summary>
    /// 频道列表中的增、改、删。
    /// </summary>
    public class ChamberChannelListManager
    {
        private readonly ChamberChannelUserControl _list;

        public ChamberChannelListManager(ChamberChannelUserControl list)
        {
            _list = list;
        }

        public void AddChannelItem(ChamberChannel chamberChannel)
        {
            _list.Channels.Add(chamberChannel);
        }

        public void UpdateChannelItem(int chamberId, int channelId)
        {
            // Redraws the whole list, and only when chamberId is the chamber shown.
            _list.RefreshOnlineNumber(chamberId);
        }

        /// <summary>
        /// 去掉聊天室的一个频道；channelId 为 0 时去掉它的全部频道。
        /// </summary>
        public void RemoveChamberChannelView(int chamberId, int channelId)
        {
            // ToList takes a snapshot first, because removing from Channels while enumerating it
            // would throw. Example: chamberId 7 with channelId 0 removes every channel whose
            // ChamberID is 7.
            foreach (ChamberChannel channel in _list.Channels.Where(c => c.ChamberID == chamberId && (channelId == 0 || c.ID == channelId)).ToList())
                _list.Channels.Remove(channel);
        }
    }
}
