/*
 * Wraps WPF tree views for contacts and chambers so selection can be set from either a data item
 * or any element inside a row, and handles right-click and double-click actions. Selection first
 * climbs the visual tree from an element to its TreeViewItem; otherwise it searches generated
 * containers level by level for the data item. Double-clicking a contact opens its window, makes
 * it current and requests its status. Double-clicking a chamber asks the network to enter it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// 联系人树（MainPage.ContactViewer）：分组为 ContactGroup，联系人为 Contact。
    /// </summary>
    public class ContactListView : TreeView
    {
        public static ContactListView Instance;

        public ContactListView()
        {
            // The most recently constructed view replaces any earlier one in Instance.
            Instance = this;
        }

        /// <summary>
        /// 选中的项：读取时为数据项；可设为数据项或其行元素（ContactItem）。
        /// </summary>
        public new object SelectedItem
        {
            get { return base.SelectedItem; }
            // Setting goes through TreeViewHelper because WPF's TreeView exposes SelectedItem
            // read-only.
            set { TreeViewHelper.Select(this, value); }
        }

        /// <summary>
        /// 右键：选中光标（屏幕坐标）下的行，随后弹出的菜单作用于它。
        /// </summary>
        public void ClickUp(Point screenPoint)
        {
            // The screen point is converted to this control's coordinates before hit testing. A
            // hit inside a row climbs to that row's TreeViewItem, and a miss selects nothing.
            var hit = InputHitTest(PointFromScreen(screenPoint)) as DependencyObject;
            var container = GameUtil.FindParent<TreeViewItem>(hit);
            if (container != null)
                container.IsSelected = true;
        }

        /// <summary>
        /// 双击一行：选中它；是联系人时打开与他的会话窗口，他成为当前联系人并刷新其在线状态（回复写入 CurrentContact）。
        /// </summary>
        public void ClickDouble(object item)
        {
            SelectedItem = item;
            Contact contact = item as Contact;
            if (contact != null)
            {
                ContactWindowManager.OpenContactWindow(contact);
                // Set before the status request goes out, so the reply, written into
                // CurrentContact, lands on this contact.
                GlobalDataSingleton.GetInstance().CurrentContact = contact;
                Net.Current.GetContactStatus(contact.ID);
            }
        }

        /// <summary>
        /// 联系人在树中的行；没有显示时为 null。
        /// </summary>
        public ContactItem FindContactItem(Contact contact)
        {
            return FindContactItem(this, contact);
        }

        static ContactItem FindContactItem(DependencyObject parent, Contact contact)
        {
            // Depth-first search of the visual tree that returns the first matching row. Contacts
            // are compared by reference, and rows not yet realized are never found.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                ContactItem item = child as ContactItem;
                if (item != null && item.Contact == contact)
                    return item;
                item = FindContactItem(child, contact);
                if (item != null)
                    return item;
            }
            return null;
        }
    }

    /// <summary>
    /// 展厅树（MainPage.ChamberViewer）：分组为 ChamberGroup，展厅为 ChamberView。
    /// </summary>
    public class ChamberViewer : TreeView
    {
        public new object SelectedItem
        {
            get { return base.SelectedItem; }
            set { TreeViewHelper.Select(this, value); }
        }

        /// <summary>
        /// 双击一行：选中它；是展厅则进入。
        /// </summary>
        public void ClickDouble(object item)
        {
            SelectedItem = item;
            if (item is ChamberView)
                Net.Current.EnterChamber(((ChamberView)item).ID);
        }
    }

    static class TreeViewHelper
    {
        /// <summary>
        /// 选中 item（数据项或行内元素）所在的行；未生成的行不处理。
        /// </summary>
        public static void Select(ItemsControl parent, object item)
        {
            // Only a DependencyObject can be climbed to its row. Data items, and elements outside
            // any row, fall back to the item search.
            var container = item is DependencyObject ? GameUtil.FindParent<TreeViewItem>((DependencyObject)item) : null;
            if (container != null)
                container.IsSelected = true;
            else
                SelectData(parent, item);
        }

        static void SelectData(ItemsControl parent, object item)
        {
            foreach (object child in parent.Items)
            {
                // Items whose containers are not generated yet are skipped together with their
                // children, so such items cannot be selected.
                var tvi = parent.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem;
                if (tvi == null)
                    continue;
                // Items are compared by reference. A match ends only the current level, so the
                // enclosing loop may still descend into later siblings.
                if (child == item)
                {
                    tvi.IsSelected = true;
                    return;
                }
                SelectData(tvi, item);
            }
        }
    }
}
