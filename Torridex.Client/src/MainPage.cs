/*
 * Code-behind for the main page, which drives two tree views: a contact tree bound to the shared
 * AppData.ContactList and a chamber tree whose single root, chamberManager, holds fixed Personal,
 * Moderation Required and Default groups. Initialize runs on Loaded. It stores the static Instance
 * and the Dispatcher, gives both header context menus the page's name scope and requests the
 * contact list. On its first run it also builds the chamber root, fills the recently visited list
 * and requests recommended chambers. SetChamberList and SetRecommendedChamberList do their work
 * through the stored dispatcher, rebuild the fixed groups if they are missing, and do nothing
 * until Initialize has created the root. The header button handlers reset which context-menu items
 * are enabled or visible, and the double-click and right-click handlers climb from the clicked
 * element to its TreeViewItem to reach the bound item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Torridex.Service.Data;
using Torridex.WpfUI;

namespace Torridex.Client
{
    public partial class MainPage
    {
        /// <summary>
        /// Assigned in Initialize, so it is null until the first Loaded event and afterwards refers
        /// to whichever page ran Initialize most recently.
        /// </summary>
        public static MainPage Instance;

        /// <summary>
        /// Taken from the page's own Dispatcher in Initialize. The header click handlers and both
        /// Set...List methods run their work through Invoke on it. SetRecommendedChamberList
        /// returns while it is still null, and SetChamberList relies on it being set before
        /// chamberManager, as Initialize does.
        /// </summary>
        private Dispatcher dispatcher;

        /// <summary>
        /// 展厅树的根（ChamberViewer 唯一的顶层项）。
        /// </summary>
        private ChamberGroup chamberManager;

        //****************************************************************
        // Computed Properties
        //****************************************************************
        #region Computed Properties
        #endregion Computed Properties

        //****************************************************************
        // Event Handlers
        //****************************************************************
        #region Event Handlers

        #region ContactViewer Event Handlers

        private void ContactViewer_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            // The cursor position in the event args is relative to the element under the mouse, so
            // the position relative to ContactViewer is taken from the mouse. It is converted to
            // screen coordinates before being handed to ClickUp.
            System.Windows.Point point = ContactViewer.PointToScreen(System.Windows.Input.Mouse.GetPosition(ContactViewer));
            Point pointInfo = new Point(point.X, point.Y);
            
            ContactViewer.ClickUp(pointInfo);
        }

        // ContactViewer_MouseDoubleClick()
        private void ContactViewer_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void ContactViewer_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Handled in the tunnelling Preview phase, before elements inside the tree see the
        /// double-click. The original source is usually an element inside an item's template, so
        /// the handler climbs to the enclosing TreeViewItem and passes its Header, the data item
        /// that row was generated for, to ClickDouble.
        /// </summary>
        private void ContactViewer_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A source that is not a DependencyObject cannot be walked up the tree, so the click
            // is ignored; the same applies to each null check below.
            DependencyObject dependencyObject = e.OriginalSource as DependencyObject;

            if (dependencyObject == null)
            {
                return;
            }

            // FindParent's result is typed as DependencyObject, hence the cast to TreeViewItem
            // that follows before Header can be read.
            DependencyObject parent = GameUtil.FindParent<TreeViewItem>(dependencyObject);

            if (parent == null)
            {
                return;
            }

            TreeViewItem container = parent as TreeViewItem;

            if (container == null)
            {
                return;
            }
            
            // ClickDouble receives the bound item, not the container, so it works with the model
            // object behind the row.
            ContactViewer.ClickDouble(container.Header);
        }

        private void ContactViewer_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void MenuContactSearch_Click(object sender, RoutedEventArgs e)
        {
            // MenuChamberSearch_Click opens the same ContactSearch with Show(true) for its chamber
            // tab; this call passes no argument.
            ContactSearch.Show();
        }

        private void MenuAddContactGroup_Click(object sender, RoutedEventArgs e)
        {
            AddContactGroup.Show();
        }

        /// <summary>
        /// 分组行的菜单改它自己的名字；标题菜单改选中的分组。
        /// </summary>
        private void MenuRenameContactGroup_Click(object sender, RoutedEventArgs e)
        {
            ContactGroup group = ((FrameworkElement)sender).DataContext as ContactGroup ?? ContactViewer.SelectedItem as ContactGroup;
            // When neither the sender's DataContext nor the tree's selection is a ContactGroup,
            // for example when a Contact is selected, the click does nothing.
            if (group != null)
                RenameContactGroup.Show(group);
        }
        #endregion ContactViewer Event Handlers

        #region ChamberViewer Event Handlers

        /// <summary>
        /// Moves the selection to the row under the cursor when the right button goes down, so
        /// anything that reads ChamberViewer.SelectedItem afterwards acts on the right-clicked row
        /// rather than the earlier selection.
        /// </summary>
        private void ChamberViewer_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DependencyObject dependencyObject = e.OriginalSource as DependencyObject;
                
            if (dependencyObject == null)
            {   System.Diagnostics.Debug.WriteLine("dependencyObject is Null.");
                return;
            }
            DependencyObject parent = GameUtil.FindParent<TreeViewItem>(dependencyObject);
            if (parent == null)
            {
                System.Diagnostics.Debug.WriteLine("Parent is Null.");
                return;
            }
            TreeViewItem container = parent as TreeViewItem;
            if (container == null)
            {
                System.Diagnostics.Debug.WriteLine("Container is Null.");
                 return;
            }
            // The data item in Header, not the TreeViewItem container, becomes the selected item.
            ChamberViewer.SelectedItem = container.Header;
        }

        private void ChamberViewer_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void ChamberViewer_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            #region Modifier
            DependencyObject dependencyObject = e.OriginalSource as DependencyObject;
            if (dependencyObject == null)
                return;

            DependencyObject parent = GameUtil.FindParent<TreeViewItem>(dependencyObject);
            if (parent == null)
            {
                System.Diagnostics.Debug.WriteLine("Parent is Null.");
                return;
            }
            TreeViewItem container = parent as TreeViewItem;

            if (container == null) 
                return;
            
            // Same walk as the contact tree's double-click; ClickDouble gets the chamber tree's
            // bound item.
            ChamberViewer.ClickDouble(container.Header);
            #endregion Modifier
        }

        private void ChamberViewer_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void MenuClearVisitedChamber_Click(object sender, RoutedEventArgs e)
        {
            // 清除并保存最近访问的展厅
            ApplicationManager.AppStore.DataRecord.ChamberRecentVisitList.Clear();
            // The stored records are cleared and saved first, then the ChamberView rows that
            // Initialize built from them. These are separate objects, so both need clearing. The
            // cast assumes the visited list's DataContext is that
            // RangeObservableCollection<ChamberView>.
            AppResourceManager.SaveChamberRecentVisit();
            ((RangeObservableCollection<ChamberView>)MainWindow.Instance.ChamberLastVisistedListUserControl.DataContext).Clear();
        }

        private void MenuCreateChamber_Click(object sender, RoutedEventArgs e)
        {
            // 创建模式：创建者为登录的帐户
            ChamberProfile profile = new ChamberProfile();
            profile.SetCreator(LoginAccount.Instance.Id, LoginAccount.Instance.NickName);
            // A new ThemeWindow is created on each click; ShowWindow receives the profile before
            // Show makes the window visible.
            ThemeWindow host = new ThemeWindow();
            host.ShowWindow(profile);
            host.Show();
        }

        private void MenuChamberSearch_Click(object sender, RoutedEventArgs e)
        {
            // 查找窗口的展厅标签
            ContactSearch.Show(true);
        }
        #endregion ChamberViewer Event Handlers

        #region Other Event Handlers
        #region MainPage Event Handlers
        private void bContactViewerHeader_Click(object sender, RoutedEventArgs e)
        {
            // Runs on every click of the header button and resets the enabled states from the
            // current selection.
            hmContactSearch.IsEnabled = true;
            hmAddContactGroup.IsEnabled = true;
            // Dispatcher.Invoke called from the UI thread, where a Click handler already runs,
            // executes the lambda immediately, so the menu is set up before the Debug line below.
            dispatcher.Invoke(new Action(() =>
            {
                // cmContactViewerHeader shares the page's name scope from Initialize. That is why
                // each FindName on it below returns a MenuItem, and the results are dereferenced
                // without a null check.
                bContactViewerHeader.ContextMenu = cmContactViewerHeader;

                #region Torridex Standard
                // Defaults: Search and Add enabled, Rename and Delete disabled. Each item is set
                // twice, once through the page field and once through FindName on the menu.
                MenuContactSearch.IsEnabled = true;
                MenuAddContactGroup.IsEnabled = true;
                MenuRenameContactGroup.IsEnabled = false;
                MenuDeleteContactGroup.IsEnabled = false;
                (bContactViewerHeader.ContextMenu.FindName("MenuContactSearch") as MenuItem).IsEnabled = true;
                (bContactViewerHeader.ContextMenu.FindName("MenuAddContactGroup") as MenuItem).IsEnabled = true;
                (bContactViewerHeader.ContextMenu.FindName("MenuRenameContactGroup") as MenuItem).IsEnabled = false;
                (bContactViewerHeader.ContextMenu.FindName("MenuDeleteContactGroup") as MenuItem).IsEnabled = false;
                #endregion Torridex Standard

                // A selected ContactGroup, or no selection, leaves the defaults above, so Rename
                // and Delete stay disabled here even when a group is selected.
                Contact c = ContactViewer.SelectedItem as Contact;

                if (c != null)
                {
                        // Only a selected contact whose relation was deleted disables every
                        // entry. Any other contact leaves Search and Add enabled.
                        if (c.ContactState == ContactStatusEnum.Deleted)
                        {
                            #region Torridex Standard
                            MenuContactSearch.IsEnabled = false;
                            MenuAddContactGroup.IsEnabled = false;
                            MenuRenameContactGroup.IsEnabled = false;
                            MenuDeleteContactGroup.IsEnabled = false;
                            (bContactViewerHeader.ContextMenu.FindName("MenuContactSearch") as MenuItem).IsEnabled = false;
                            (bContactViewerHeader.ContextMenu.FindName("MenuAddContactGroup") as MenuItem).IsEnabled = false;
                            (bContactViewerHeader.ContextMenu.FindName("MenuRenameContactGroup") as MenuItem).IsEnabled = false;
                            (bContactViewerHeader.ContextMenu.FindName("MenuDeleteContactGroup") as MenuItem).IsEnabled = false;
                            #endregion Torridex Standard
                        }
                }
            }));

            System.Diagnostics.Debug.WriteLine("ContactViewerHeader_Click");
        }

        private void Subnavigater_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("Subnavigater_SelectionChanged()");

            // SelectionChanged is a bubbling routed event, so this handler also runs when a
            // selector inside a tab changes its selection. Each such run while a ContactPanel tab
            // is selected sends another summaries request.
            TabItem tabItem = Subnavigater.SelectedItem as TabItem;

            // Only a tab whose Content is a ContactPanel triggers the request; selecting any other
            // tab, or a selection that is not a TabItem, sends nothing.
            if (tabItem != null && tabItem.Content as ContactPanel != null)
            {
                MainProxy.GameInterface.RequestAllMessageSummaries();
            }
        }

        private void bChamberViewerHeader_Click(object sender, RoutedEventArgs e)
        {
            #region Torridex Standard
            // Same immediate Invoke as the contact header. Create and Search are set enabled on
            // each click, and only the visibility of Clear Visited depends on state.
            dispatcher.Invoke(new Action(() =>
            {
                MenuCreateChamber.IsEnabled = true;
                MenuChamberSearch.IsEnabled = true;
                bChamberViewerHeader.ContextMenu = cmChamberViewerHeader;
                (bChamberViewerHeader.ContextMenu.FindName("MenuCreateChamber") as MenuItem).IsEnabled = true;
                (bChamberViewerHeader.ContextMenu.FindName("MenuChamberSearch") as MenuItem).IsEnabled = true;
                // Clear Visited is collapsed while ChamberRecentVisitList is empty, for example
                // right after MenuClearVisitedChamber_Click, and shown once the list holds at
                // least one record.
                if (ApplicationManager.AppStore.DataRecord.ChamberRecentVisitList.Count > 0)
                {
                    (bChamberViewerHeader.ContextMenu.FindName("MenuClearVisitedChamber") as MenuItem).Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    (bChamberViewerHeader.ContextMenu.FindName("MenuClearVisitedChamber") as MenuItem).Visibility = System.Windows.Visibility.Collapsed;
                }
            }));
            #endregion Torridex Standard
        }

        /// <summary>
        /// Loaded can fire again when the page re-enters the visual tree, so Initialize may run
        /// more than once; its chamberManager check limits the tree and visited-list setup to the
        /// first run.
        /// </summary>
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("MainPage_Loaded");
            Initialize();
        }

        /// <summary>
        /// 页面载入后：记下实例与调度器，让两个标题菜单能以 FindName 找到本页的菜单项，请求好友列表，建立展厅树的根。
        /// </summary>
        private void Initialize()
        {
            Instance = this;
            dispatcher = Dispatcher;

            // Must run before either header button is clicked, since their handlers dereference
            // FindName results on these menus.
            NameScope.SetNameScope(cmContactViewerHeader, NameScope.GetNameScope(this));
            NameScope.SetNameScope(cmChamberViewerHeader, NameScope.GetNameScope(this));

            // 联系人树显示 Net 按分组整理的好友列表（回复到达时重建）
            ContactViewer.ItemsSource = AppData.ContactList ?? (AppData.ContactList = new System.Collections.ObjectModel.ObservableCollection<ContactGroup>());
            // Sent on every Initialize. The tree stays bound to the shared AppData.ContactList,
            // which is reused when already set, so a repeated run keeps showing the current
            // groups.
            Net.Current.GetContactList();

            // One-time setup: SetChamberList and SetRecommendedChamberList return early while
            // chamberManager is null, so they have no effect until this block has run.
            if (chamberManager == null)
            {
                chamberManager = new ChamberGroup() { Name = "展厅" };
                // Subscribed before ItemsSource is set, so the generator's status changes for the
                // root's container are seen and the root gets expanded.
                ChamberViewer.ItemContainerGenerator.StatusChanged += new EventHandler(ChamberViewer_ItemContainerGenerator_StatusChanged);
                // A one-element array makes the root the only top-level item; every group and
                // chamber is nested under it.
                ChamberViewer.ItemsSource = new[] { chamberManager };
                // Builds the fixed groups before SetChamberList below places the login chambers
                // into them.
                PopulateChamberGroup();

                // 最近访问的展厅（最近的在最后），双击进入
                // 每次登录的主页一个新的列表（上一个还是旧主页的 Expander 的内容）
                MainWindow.Instance.SetChamberLastVisistedListUserControl();
                ListBox visited = MainWindow.Instance.ChamberLastVisistedListUserControl;
                // A record without a Name is shown by its ChamberId; for example, ID 42 is listed
                // as "42".
                foreach (ChamberRecentVisit record in ApplicationManager.AppStore.DataRecord.ChamberRecentVisitList.OrderBy(r => r.LastEntry))
                    ((RangeObservableCollection<ChamberView>)visited.DataContext).Add(new ChamberView() { ID = record.ChamberId, Name = record.Name ?? record.ChamberId.ToString(), AccountID = record.Owner });
                // Double-click enters the selected chamber by its ID; with nothing selected it
                // does nothing.
                visited.MouseDoubleClick += (s, args) => { if (visited.SelectedItem != null) Net.Current.EnterChamber(((ChamberView)visited.SelectedItem).ID); };
                ExpanderVisitedChambers.Content = visited;

                // 自己的展厅：登录时带来的，再取推荐的（本地频道表）和服务器的列表
                if (AppData.LoginData != null && AppData.LoginData.MyChamberList != null)
                    SetChamberList(AppData.LoginData.MyChamberList.Select(r => new ChamberView() { ID = r.Id, Name = r.Name ?? r.Id.ToString(), Icon = r.Icon, AccountID = LoginAccount.Instance.Id, ChamberStatus = ChamberStatus.Active }).ToList());
                // The login chambers above were mapped with the login account as AccountID, Active
                // status and the ID as the fallback name. A null LoginData or MyChamberList skips
                // that step, but this request is still sent.
                Net.Current.GetRecommendedChamberList();
            }
        }

        /// <summary>
        /// 展厅树的分组（没有时建立）：三个顶层分组，分别含 Personal、Moderation Required 以及各自的 Default
        /// （SetChamberList 的四条放置规则按这些名称查找）。
        /// </summary>
        private void PopulateChamberGroup()
        {
            // 只建一次：其中的展厅由 Reset 清除，推荐的分组（SetRecommendedChamberList）留在它们之后
            if (chamberManager.IsExistChildsByName("Default"))
                return;
            // Resulting groups under the root: Personal holding Personal and Default, Moderation
            // Required holding Moderation Required and Default, and Default holding only Default.
            // The guard above checks for the root's own Default child, so once the third top group
            // exists nothing is added again.
            foreach (string name in new[] { "Personal", "Moderation Required", "Default" })
            {
                var top = new ChamberGroup() { Name = name };
                // The top Default group gets no same-named child. That is how SetChamberList tells
                // it apart: it is the only fixed top group without a Personal or Moderation
                // Required child.
                if (name != "Default")
                    top.AppendChild(new ChamberGroup() { Name = name });
                top.AppendChild(new ChamberGroup() { Name = "Default" });
                chamberManager.AppendChild(top);
            }
        }
        #endregion MainPage Event Handlers
        #region MessageHistoryPanel Event Handlers
        #endregion MessageHistoryPanel Event Handlers

        #endregion Other Event Handlers		
        #endregion Event Handlers

        //****************************************************************
        // Public Methods
        //****************************************************************
        #region Public Methods

        public void SetRecommendedChamberList(List<ChamberView> chamberList, List<int> topChamberList)
        {
            // Before Initialize has created the root and captured the dispatcher, the call is
            // dropped rather than queued.
            if (chamberManager == null)
                return;

            if (this.dispatcher == null)
                return;
            
           // Invoke blocks the caller until the lambda has finished on the dispatcher thread.
           this.dispatcher.Invoke(new Action(() =>
            {
                // Adds the fixed groups again only if the root no longer has its top-level Default
                // child.
                PopulateChamberGroup();
                // With either list null the groups are left as they are, but RequestChamberTree
                // below still runs.
                if (chamberList != null && topChamberList != null)
                {
                    chamberManager.Reset();
                    // 上次推荐的分组换成这次的
                    chamberManager.Childs.Where(c => c is ChamberGroup && ((ChamberGroup)c).Name == "TOP RECOMMEND").ToList().ForEach(c => chamberManager.Childs.Remove(c));

                    List<ChamberGroup> uncategorizedRecommandList = new List<ChamberGroup>();
                    foreach (ChamberView chamberView in chamberList)
                    {
                        uncategorizedRecommandList.Add(new ChamberGroup() { Name = chamberView.Name});
                    }

                    List<ChamberGroup> topList = (from a in uncategorizedRecommandList where true select a).ToList<ChamberGroup>();

                    // Each ID in topChamberList gets its own TOP RECOMMEND group. Example: top IDs
                    // [5, 7] with active chambers 5 and 7 in chamberList add two TOP RECOMMEND
                    // groups of one child each, while an ID with no active match adds none. All of
                    // them are removed at the start of the next call.
                    foreach (int topChamberId in topChamberList)
                    {                        
                        List<ChamberGroup> selectedList = new List<ChamberGroup>();
                        foreach (ChamberView chamberView in chamberList)
                        {
                            if (chamberView != null)
                            {
                                // A chamber is picked only when its ChamberStatus equals
                                // ChamberStatus.Active and its ID matches; the same ID listed
                                // twice in chamberList gives two children.
                                if (chamberView.ChamberStatus == ChamberStatus.Active && topChamberId == chamberView.ID)
                                    selectedList.Add(new ChamberGroup() { Name = chamberView.Name });
                            }
                        }

                        ChamberGroup composeTopChamberConsiderData = new ChamberGroup() { Name = "TOP RECOMMEND" };
                        ChamberGroup composeChamberConsiderData = new ChamberGroup() { Name = "RECOMMEND" };
                        ChamberGroup composeChamberInConsiderData = new ChamberGroup() { Name = MainProxy.GameInterface.GetPresetChamberJoinCategoryWithString() , ItemCategory = MainProxy.GameInterface.GetPresetChamberJoinCategoryWithItemCategory(), Index = -1 };

                        if (selectedList != null && selectedList.Count > 0)
                        {
                            foreach (ChamberGroup chamberConsiderData in selectedList)
                            {
                                topList.Remove(uncategorizedRecommandList.FirstOrDefault(a => true));
                                uncategorizedRecommandList.Remove(uncategorizedRecommandList.FirstOrDefault(a => true));
                                ChamberGroup compose = new ChamberGroup() { Name = chamberConsiderData.Name };
                                // The child is a new ChamberGroup carrying only the name, not the
                                // ChamberView itself.
                                composeTopChamberConsiderData.AppendChild(compose);
                            }
                        }

                        if (composeTopChamberConsiderData.Childs.Count > 0)
                            chamberManager.AppendChild(composeTopChamberConsiderData);

                        if (composeChamberConsiderData.Childs.Count > 0)
                            chamberManager.AppendChild(composeChamberConsiderData);

                        if (composeChamberInConsiderData.Childs.Count > 0)
                            chamberManager.AppendChild(composeChamberInConsiderData);

                    }
                }

                // Runs on every call that passes the two guards, with chamberManager as its
                // argument, whether or not the groups were rebuilt.
                MainProxy.Servant.RequestChamberTree(chamberManager);
            }));
        }
        
        private void ChamberViewer_ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            this.dispatcher.Invoke(new Action(() =>
                {
                    // ContainerFromItem returns null until the root's container has been
                    // generated, so early status changes do nothing; once the container exists, a
                    // collapsed root is expanded on the next status change.
                    TreeViewItem tvi = ChamberViewer.ItemContainerGenerator.ContainerFromItem(chamberManager) as TreeViewItem;

                    // check if root node is auto-expanded for Free version
                    if (tvi != null && !tvi.IsExpanded)
                    {
                        tvi.IsExpanded = true;
                    }
                }));
        }

        /// <summary>
        /// Places every chamber of a full list into the fixed groups after Reset, using the first
        /// of four rules that applies, in this order. A chamber with status 3, AccountID 0 and
        /// IsComunity 0 goes to Moderation Required. The user's own chamber with a status other
        /// than 3 or 4 goes to Personal. Another account's chamber with IsComunity 0 goes to
        /// Moderation Required. Anything else goes to the Default group under the top Default
        /// group. A rule counts as applied once its target group is found, which sets isExist and
        /// skips the later rules.
        /// </summary>
        public void SetChamberList (List<ChamberView> chamberList)
        {
            if (this.chamberManager == null)
                return;

            this.dispatcher.Invoke(new Action(() =>
            {
                PopulateChamberGroup();
                if (chamberList != null)
                {
                    chamberManager.Reset();
                    // 各分组中按名字排列
                    chamberList.Sort(ChamberComparer.Instance);
                    foreach (ChamberView chamberView in chamberList)
                    {
                        if (chamberView != null)
                        {
                            bool isExist = false;
                            // Rule 1. Example: AccountID 0, IsComunity 0 and ChamberStatus 3 land
                            // in Moderation Required here, even when UserId is not 0 and rule 3
                            // would also match.
                            if( isExist == false && chamberView.AccountID == 0 && chamberView.IsComunity == 0 && chamberView.ChamberStatus == 3)
                            {
                                // This code already runs on the dispatcher thread, so the nested
                                // Invoke executes at once and isExist is updated before the
                                // Personal rule below reads it.
                                dispatcher.Invoke(new Action(() =>
                                    {
                                        foreach (ChamberGroup child in this.chamberManager.Childs)
                                        {
                                            // Picks the first top group that has a child named
                                            // Moderation Required, which is the second group
                                            // PopulateChamberGroup builds; the break below ends
                                            // the search there.
                                            if (child != null && child.IsExistChildsByName("Moderation Required"))
                                            {
                                                foreach (object obj in child.Childs)
                                                {
                                                    if (obj != null && obj as ChamberGroup != null)
                                                    {
                                                        ChamberGroup moderationGroup = obj as ChamberGroup;
                                                        if (moderationGroup != null && (moderationGroup.Name.Equals("Moderation Required")))
                                                        {
                                                            // Set as soon as the group is found, even when the
                                                            // chamber is already its child, so no later rule
                                                            // adds a second copy elsewhere.
                                                            isExist = true;
                                                            
                                                            // Placement used by all four rules. A chamber that
                                                            // is already a child is left alone, and one held as
                                                            // a hanged child goes to SetChamberView. Otherwise
                                                            // it is appended as a child when Active(), or in
                                                            // Game mode when Frozen() with IsComunity non-zero,
                                                            // and as a hanged child in every other case.
                                                            if (moderationGroup.IsExistChild(chamberView.ID) == false)
                                                            {
                                                                if (moderationGroup.IsContainHangedChild(chamberView.ID))
                                                                {
                                                                    if (chamberView.Active() || (MainProxy.GameInterface.GameMode == GameMode.Game && chamberView.Frozen()))
                                                                    {
                                                                        moderationGroup.SetChamberView(chamberView);
                                                                    }
                                                                    else
                                                                    {
                                                                        moderationGroup.SetChamberView(chamberView);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (chamberView.Active() || (MainProxy.GameInterface.GameMode == GameMode.Game && chamberView.Frozen() && chamberView.IsComunity != 0))
                                                                    {
                                                                        moderationGroup.AppendChild(chamberView);
                                                                    }
                                                                    else
                                                                    {
                                                                        moderationGroup.AppendHangedChild(chamberView);
                                                                    }
                                                                }
                                                            }                                                            
                                                        }
                                                    }
                                                }
                                                // Removes any copy of the chamber, live or hanged,
                                                // from this top group's Default child, so it is not
                                                // listed twice within the same top group.
                                                foreach (object obj in child.Childs)
                                                {
                                                    if (obj != null && obj as ChamberGroup != null)
                                                    {
                                                        ChamberGroup defaultGroup = obj as ChamberGroup;
                                                        if (defaultGroup != null && defaultGroup.Name.Equals("Default"))
                                                        {
                                                            defaultGroup.RemoveChild(chamberView.ID);
                                                            defaultGroup.RemoveHangedChild(chamberView.ID);
                                                        }
                                                    }
                                                }
                                                break;
                                            }
                                        }
                                    }));
                            }
                            

                            // Rule 2: the user's own chamber. Example: AccountID equal to UserId
                            // with ChamberStatus 1 goes to Personal; the same chamber with
                            // ChamberStatus 3 or 4 skips this rule.
                            if (isExist == false && chamberView.AccountID == MainProxy.GameInterface.UserId && chamberView.ChamberStatus != 3 && chamberView.ChamberStatus != 4)
                            {                                
                                foreach (ChamberGroup child in this.chamberManager.Childs)
                                {
                                    if (child != null && child.IsExistChildsByName("Personal"))
                                    {
                                        foreach (object obj in child.Childs)
                                        {
                                            if (obj != null && obj as ChamberGroup != null)
                                            {
                                                ChamberGroup personalGroup = obj as ChamberGroup;
                                                if (personalGroup != null && (personalGroup.Name.Equals("Personal")))
                                                {
                                                    // Same early isExist as in rule 1; the placement
                                                    // below follows the pattern described there.
                                                    isExist = true;

                                                    if (personalGroup.IsExistChild(chamberView.ID) == false)
                                                    {
                                                        if (personalGroup.IsContainHangedChild(chamberView.ID))
                                                        {
                                                            if (chamberView.Active() || (MainProxy.GameInterface.GameMode == GameMode.Game && chamberView.Frozen()))
                                                            {
                                                                personalGroup.SetChamberView(chamberView);
                                                            }
                                                            else
                                                            {
                                                                personalGroup.SetChamberView(chamberView);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (chamberView.Active() || (MainProxy.GameInterface.GameMode == GameMode.Game && chamberView.Frozen() && chamberView.IsComunity != 0))
                                                            {
                                                                personalGroup.AppendChild(chamberView);
                                                            }
                                                            else
                                                            {
                                                                personalGroup.AppendHangedChild(chamberView);
                                                            }
                                                        }
                                                    }                                                    
                                                }
                                            }
                                        }
                                        // Clears this chamber from the Personal top group's
                                        // Default child, as rule 1 does for its own group.
                                        foreach (object obj in child.Childs)
                                        {
                                            if (obj != null && obj as ChamberGroup != null)
                                            {
                                                ChamberGroup defaultGroup = obj as ChamberGroup;
                                                if (defaultGroup != null && defaultGroup.Name.Equals("Default"))
                                                {
                                                    defaultGroup.RemoveChild(chamberView.ID);
                                                    defaultGroup.RemoveHangedChild(chamberView.ID);
                                                }
                                            }
                                        }
                                        break;
                                    }
                                }
                            }

                            // Rule 3: another account's non-community chamber, for example
                            // AccountID 12 with IsComunity 0 when UserId is 5, goes to Moderation
                            // Required.
                            if (isExist == false && chamberView.AccountID != MainProxy.GameInterface.UserId && chamberView.IsComunity == 0)
                            {
                                foreach (ChamberGroup child in this.chamberManager.Childs)
                                {
                                    if (child != null && child.IsExistChildsByName("Moderation Required"))
                                    {
                                        foreach (object obj in child.Childs)
                                        {
                                            if (obj != null && obj as ChamberGroup != null)
                                            {
                                                ChamberGroup moderationGroup = obj as ChamberGroup;
                                                if (moderationGroup != null && (moderationGroup.Name.Equals("Moderation Required")))
                                                {
                                                    isExist = true;

                                                    if (moderationGroup.IsExistChild(chamberView.ID) == false)
                                                    {
                                                        if (moderationGroup.IsContainHangedChild(chamberView.ID))
                                                        {
                                                            if (chamberView.Active() || (MainProxy.GameInterface.GameMode == GameMode.Game && chamberView.Frozen()))
                                                            {
                                                                moderationGroup.SetChamberView(chamberView);
                                                            }
                                                            else
                                                            {
                                                                moderationGroup.SetChamberView(chamberView);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (chamberView.Active() || (MainProxy.GameInterface.GameMode == GameMode.Game && chamberView.Frozen() && chamberView.IsComunity != 0))
                                                            {
                                                                moderationGroup.AppendChild(chamberView);
                                                            }
                                                            else
                                                            {
                                                                moderationGroup.AppendHangedChild(chamberView);
                                                            }
                                                        }
                                                    }                                                    
                                                }
                                            }
                                        }
                                        // Same cleanup of the Moderation Required top group's
                                        // Default child as in rule 1.
                                        foreach (object obj in child.Childs)
                                        {
                                            if (obj != null && obj as ChamberGroup != null)
                                            {
                                                ChamberGroup defaultGroup = obj as ChamberGroup;
                                                if (defaultGroup != null && defaultGroup.Name.Equals("Default"))
                                                {
                                                    defaultGroup.RemoveChild(chamberView.ID);
                                                    defaultGroup.RemoveHangedChild(chamberView.ID);
                                                }
                                            }
                                        }
                                        break;
                                    }
                                }
                            }

                            // Rule 4, the fallback. Examples are another account's community
                            // chamber (IsComunity non-zero) or the user's own community chamber
                            // with ChamberStatus 3 or 4.
                            if (isExist == false)
                            {
                                foreach (ChamberGroup child in this.chamberManager.Childs)
                                {
                                    // Matches a top group with neither a Personal nor a Moderation
                                    // Required child. Among the fixed groups that is the Default
                                    // top group, and TOP RECOMMEND groups are appended after it in
                                    // Childs, so the break stops on the fixed one first.
                                    if (child != null && (child.IsExistChildsByName("Personal") == false) && (child.IsExistChildsByName("Moderation Required") == false))
                                    {
                                        foreach (object obj in child.Childs)
                                        {
                                            if (obj != null && obj as ChamberGroup != null)
                                            {
                                                ChamberGroup defaultGroup = obj as ChamberGroup;
                                                if (defaultGroup != null && defaultGroup.Name.Equals("Default"))
                                                {                                                    
                                                    isExist = true;

                                                    // No sibling cleanup here, since the target is
                                                    // itself the Default group.
                                                    if (defaultGroup.IsExistChild(chamberView.ID) == false)
                                                    {
                                                        if (defaultGroup.IsContainHangedChild(chamberView.ID))
                                                        {
                                                            if (chamberView.Active() || (MainProxy.GameInterface.GameMode == GameMode.Game && chamberView.Frozen()))
                                                            {
                                                                defaultGroup.SetChamberView(chamberView);
                                                            }
                                                            else
                                                            {
                                                                defaultGroup.SetChamberView(chamberView);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (chamberView.Active() || (MainProxy.GameInterface.GameMode == GameMode.Game && chamberView.Frozen() && chamberView.IsComunity != 0))
                                                            {
                                                                defaultGroup.AppendChild(chamberView);
                                                            }
                                                            else
                                                            {
                                                                defaultGroup.AppendHangedChild(chamberView);
                                                            }
                                                        }
                                                    }                                                    
                                                }
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }));
        }
        #endregion Public Methods
    }
}
