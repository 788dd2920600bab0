/*
 * Keeps static registries keyed by chamber id: open chamber windows, per-chamber ChamberData and
 * pending channel passwords. Server replies call the handlers here to keep those registries, the
 * chamber caches in Cache and the WPF list controls in step. Generate opens a chamber by moving it
 * out of Cache.TemporaryChamber, building and registering its window, filling its ChamberData with
 * cached messages and avatar paths, and switching its state machine to Hot. Later handlers look
 * chambers up by id in ChamberDataList and ChamberWindowList, so many of them need the chamber
 * opened first. LeaveChamber and RemoveChamberView undo the registration so the chamber can be
 * entered again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Torridex.Service.Data;
using Torridex.WpfUI;

namespace Torridex.Client {
    /// <summary>
    /// 공중정원 채널 스레드간 데이터 핸들러 클래스입니다.
    /// </summary>
    public class ChamberManager {
        /// <summary>
        /// 채널의 원활한 처리를 위하여 Dictionary를 사용하여 Window를 관리합니다.
        /// key값에 ChamberId를 하여 선언하였습니다.
        /// value값에 Window를 하여 선언하였습니다.
        /// </summary>
        public static Dictionary<int, ChamberClearWindow> ChamberWindowList { get { return OpenWindows.List; } }

        // 窗口类型（WPF）只在用到时才加载
        static class OpenWindows {
            /// <summary>
            /// Generate adds an entry when it builds a window and LeaveChamber removes it. Several
            /// handlers index this dictionary directly and throw KeyNotFoundException for a chamber
            /// that has no registered window.
            /// </summary>
            internal static readonly Dictionary<int, ChamberClearWindow> List = new Dictionary<int, ChamberClearWindow>();
        }

        /// <summary>
        /// 필요한 ChamberData를 접근할 수 있도록 ChamberDataList에 정보를 저장하며 보관 합니다.
        /// key에 ChamberId를 하여, ChamberData을 전역적으로 관리합니다.
        /// </summary>
        public static Dictionary<int, ChamberData> ChamberDataList = new Dictionary<int, ChamberData>();

        /// <summary>
        /// 비밀번호로 채널 입장 할 경우 비밀번호 정보를 key,value로 pair하여 사전에 정보를 저장합니다.
        /// 채널 입장 이후 해당 데이터를 소거합니다.
        /// channel id를 key로, password를 value로 값을 관리합니다.
        /// </summary>
        public static ConcurrentDictionary<int, string> ChannelPasswordList = new ConcurrentDictionary<int, string>();

        /// <summary>
        /// 공중 정원과 통신을 관리하는 핸들러입니다.
        /// </summary>
        public static ChamberMessageHandler ChamberMessageHandler = new ChamberMessageHandler();

        /// <summary>
        /// 공중정원 방장 변경 이벤트에 대한 후속처리 함수입니다.
        /// </summary>
        internal static void TransferChamberRole(ChamberView cv) {
            //공중정원 리스트
            MainWindow.Instance.ChamberListUserControl.SetItemSource(cv);

            //그룹이 확장되어 있는 채널리스트
            if(AppCore.ContainsKey(CoreKey.ChamberChannel)) ((ChamberChannelWindow)AppCore.Get(CoreKey.ChamberChannel)).ChamberChannelUserControl.SetItemSource(cv);
            //공중정원 스트럭쳐 매니저
            if(ChamberWindowList.ContainsKey(cv.ID)) ChamberWindowList[cv.ID].ChamberStructureManager.SetChamberUsers(cv);
        }

        /// <summary>
        /// 공중정원 방장 변경 이벤트에 대한 후속처리 함수입니다.
        /// </summary>
        internal static void TransferChamberRole(IList<ChamberView> source) {
            //공중정원 리스트
            MainWindow.Instance.ChamberListUserControl.SetItemSource(source);

            // The main list control takes the whole list in one call, while the channel window and
            // each open chamber window are updated one view at a time. The channel window lookup
            // is repeated on every pass.
            foreach(ChamberView cv in source) {
                //그룹이 확장되어 있는 채널리스트
                if(AppCore.ContainsKey(CoreKey.ChamberChannel)) ((ChamberChannelWindow)AppCore.Get(CoreKey.ChamberChannel)).ChamberChannelUserControl.SetItemSource(cv);
                //공중정원 스트럭쳐 매니저
                if(ChamberWindowList.ContainsKey(cv.ID)) ChamberWindowList[cv.ID].ChamberStructureManager.SetChamberUsers(cv);
            }
        }

        /// <summary>
        /// Records a visit in the persisted DataRecord, saves it, and then makes the chamber the
        /// last item of the last-visited list control. GenerateChamberContent calls it on every
        /// open attempt, including attempts that build no window.
        /// </summary>
        private static void AddLastVisitedChamber(ChamberView chamberView) {
            // The record and the next LastEntry both come from DataRecord. With no entries it is 1;
            // with a highest LastEntry of 4 it becomes 5, so the chamber just entered ranks as most
            // recent.
            ChamberRecentVisit chamberRecentVisit = ApplicationManager.AppStore.DataRecord.ChamberRecentVisitList.FirstOrDefault(x => x.ChamberId == chamberView.ID);

            // A first visit creates the record, with the chamber's AccountID as its Owner.
            if(chamberRecentVisit == null) {
                chamberRecentVisit = new ChamberRecentVisit() {
                    ChamberId = chamberView.ID,
                    LastEntry = ApplicationManager.AppStore.DataRecord.ChamberRecentVisitList.Count == 0 ? 1 : ApplicationManager.AppStore.DataRecord.ChamberRecentVisitList.Max(x => x.LastEntry) + 1,
                    Owner = chamberView.AccountID
                };

                ApplicationManager.AppStore.DataRecord.ChamberRecentVisitList.Add(chamberRecentVisit);
            }
            else {
                // The record was found in the list, so Count is at least 1 here and this branch
                // always takes Max + 1. A revisit bumps the chamber even when it already holds the
                // highest value; for example, 5 becomes 6.
                chamberRecentVisit.LastEntry = ApplicationManager.AppStore.DataRecord.ChamberRecentVisitList.Count == 0 ? 1 : ApplicationManager.AppStore.DataRecord.ChamberRecentVisitList.Max(x => x.LastEntry) + 1;
            }

            // The name is copied on every visit, so a renamed chamber is saved under its current
            // name.
            chamberRecentVisit.Name = chamberView.Name;
            AppResourceManager.SaveChamberRecentVisit();

            // The list control is created on first use, before its DataContext is read below.
            if(MainWindow.Instance.ChamberLastVisistedListUserControl == null) MainWindow.Instance.SetChamberLastVisistedListUserControl();

            // 列表中同号的旧项换成这一项，排在最后（最近）
            RangeObservableCollection<ChamberView> visited = (RangeObservableCollection<ChamberView>)MainWindow.Instance.ChamberLastVisistedListUserControl.DataContext;
            // ToList takes a snapshot first, because removing items from the collection while the
            // Where is still enumerating it would throw.
            visited.Where(x => x.ID == chamberView.ID).ToList().ForEach(x => visited.Remove(x));

            if(MainWindow.Instance.ChamberLastVisistedListUserControl.DataContext != null) Listbox.Add((RangeObservableCollection<ChamberView>)MainWindow.Instance.ChamberLastVisistedListUserControl.DataContext, chamberView);
        }

        /// <summary>
        /// Returns a new window only when the chamber is still in Cache.TemporaryChamber. In that
        /// case the chamber moves into Cache.Chamber.ChamberList. Otherwise it returns null, and
        /// Generate falls back to an already registered window.
        /// </summary>
        private ChamberClearWindow GenerateChamberContent(ChamberView chamberView) {
            ChamberClearWindow chamberContent = null;
            AddLastVisitedChamber(chamberView);

            foreach(KeyValuePair<int, ChamberView> chamber in Cache.TemporaryChamber.ChamberList) {
                if(chamberView.ID == chamber.Value.ID) {
                    // Removing from the dictionary that the foreach is walking works only because
                    // the loop breaks right after. Another MoveNext would throw
                    // InvalidOperationException.
                    Cache.TemporaryChamber.ChamberList.Remove(chamberView.ID);
                    // Dictionary.Add throws ArgumentException if Cache.Chamber.ChamberList already
                    // holds this id.
                    Cache.Chamber.ChamberList.Add(chamber.Value.ID, chamber.Value);

                    MainWindow.Instance.ChamberListUserControl.SetItemSource(chamberView);

                    // The window receives the ChamberManager instance that Generate created for
                    // this call, not the instance Generate was called on.
                    chamberContent = new ChamberClearWindow(chamberView, this);
                    break;
                }
            }
            return chamberContent;
        }

        /// <summary>
        /// Builds the window, or reuses it, for a chamber. The steps after registration must run in
        /// this order: fill the data, bind it, build the isolated chat area, then set the state to
        /// Hot.
        /// </summary>
        public void Generate(ChamberView chamberView) {
            // ChamberManager declares no instance fields, so this fresh instance differs from this
            // one only by identity. It is the instance that the new window holds.
            ChamberManager cm = new ChamberManager();
            ChamberClearWindow chamberWindow = cm.GenerateChamberContent(chamberView);

            // 已经打开的聊天室（不在 TemporaryChamber 中）：显示它登记的窗口
            if(chamberWindow == null) {
                // A chamber that produced no new window and has no registered window is left as it
                // is.
                if(ChamberWindowList.TryGetValue(chamberView.ID, out chamberWindow)) chamberWindow.Show();
                return;
            }

            // Registration comes before the data steps, and Add throws if the id is already
            // registered.
            ChamberWindowList.Add(chamberView.ID, chamberWindow);

            // 窗口的数据：聊天室的数据、打开之前收到的消息；进入后图厅的更新才接收
            cm.AddChamberData(chamberView.ID);
            // ChamberDataList must already hold this chamber. Neither Generate nor AddChamberData
            // creates the entry, and the indexer throws KeyNotFoundException without it.
            chamberWindow.ChamberStructureManager.ChamberCore.SetDataContext(ChamberDataList[chamberView.ID]);
            chamberWindow.ChamberStructureManager.ChamberMessageArea.SetIsolatedChatMessage();
            // Once the state is Hot, UpdateUserProfile, ShareGalleryEmbeddedMediaHandle and
            // SetGalleryPictures start acting on this chamber.
            ChamberDataList[chamberView.ID].ClientEventStatemachine.CurState = new Hot();

            // Only a window whose runtime type name is exactly "ChamberClearWindow" is shown; other
            // types stay registered but hidden.
            switch(chamberWindow.GetType().Name) {
                case "ChamberClearWindow": chamberWindow.Show(); break;
            }
        }

        /// <summary>
        /// ChamberData 컨티뉴이티 처리를 위해 기존 공중 정원 객체 목록 데이터 컨텍스트를 재정의 합니다.
        /// </summary>
        public static void ReloadChamberDataContext() {
            // Runs for every ChamberData, whether or not it is Hot. Each entry is rebound to the
            // window held by its PublicEventHandler, which must be non-null.
            ChamberDataList.Values.ToList().ForEach(x => {
                ChamberClearWindow window = x.PublicEventHandler.Publishercw;
                window.ChamberStructureManager.ChamberCore.SetDataContext(x);

                x.PrivateEventHandler.UpdateChamberWindowItemSource();
                x.PrivateEventHandler.UpdateChamberViewWindowItemSource();

                // The old isolated chat message area is disposed before a new one is set, so each
                // window ends up with exactly one.
                window.ChamberStructureManager.ChamberMessageArea.DisposeIsolatedChatMessage();
                window.ChamberStructureManager.ChamberMessageArea.SetIsolatedChatMessage();
            });
        }

        /// <summary>
        /// Moves the messages cached before the window existed into ChatMessages and the persisted
        /// record, then fills in avatar ids and local portrait paths for the chamber's users.
        /// Generate calls it once per opened window.
        /// </summary>
        private void AddChamberData(int chamberId) {
            ChamberData cd = ChamberDataList[chamberId];

            //공중 정원 채팅 메세지 캐시를 삽입합니다.
            Dictionary<DateTime, ChatMessageContent> chamberMessages;
            // TryRemove takes the cached batch out, so a second call or SetChamberMessageCache
            // finds nothing left to replay.
            if(Cache.Chamber.ChamberMessageCache.TryRemove(cd.Id, out chamberMessages)) {
                foreach(var item in chamberMessages) {
                    // Dictionary.Add throws if ChatMessages already holds a message with the same
                    // time.
                    cd.ChatMessages.Add(item.Key, item.Value);
                    ApplicationManager.AppStore.DataRecord.ChamberMessages.Add(new ChamberMessage() { BallTarget = cd.Id, CreateTime = item.Key, Source = item.Value.Id, Content = item.Value });
                }
                // The record is saved once per batch, not once per message.
                AppResourceManager.SaveChamberMessages();
            }

            // Avatar ids must be set before the portrait loop below, which builds the file name
            // from cuv.Avatar.
            foreach(ChamberUserView cuv in cd.UserViewerSource) {
                if(Manager.m.BufferedData.Avatars != null && Manager.m.BufferedData.Avatars.ContainsKey(cuv.ID)) cuv.Avatar = Manager.m.BufferedData.Avatars[cuv.ID];
            }

            if(Directory.Exists(ApplicationManager.AppStore.LocalAvatar)) {
                foreach(ChamberUserView cuv in cd.UserViewerSource) {
                    // The path is the folder, a backslash and the avatar id. For example, folder
                    // D:\Av and avatar 42 give D:\Av\42; the path is stored only if that file
                    // exists.
                    if(File.Exists(ApplicationManager.AppStore.LocalAvatar + "\\" + cuv.Avatar)) cuv.Portrait = ApplicationManager.AppStore.LocalAvatar + "\\" + cuv.Avatar;
                }
            }
        }

        /// <summary>
        /// Returns null when no channel in the chamber is marked Entered.
        /// </summary>
        internal static Torridex.Service.Data.ChamberChannel GetEnteredChamberChannel(ChamberData cd) {
            return cd.ChannelViewerSource.FirstOrDefault(c => c.Entered == true);
        }

        /// <summary>
        /// Returns a copy, so callers can change the list without touching the bound
        /// ObservableCollection. An unknown id gives an empty list.
        /// </summary>
        internal List<ChamberUserView> GetChamberUserList(int id) {
            if(ChamberDataList.ContainsKey(id)) {
                foreach(KeyValuePair<int, ChamberData> cd in ChamberDataList) {
                    if(cd.Key == id) return cd.Value.UserViewerSource.ToList();
                }
                return new List<ChamberUserView>();
            }
            else {
                return new List<ChamberUserView>();
            }
        }

        /// <summary>
        /// Matches on ChamberData.Id, not on the dictionary key. All work runs in one UI-thread
        /// delegate. It fills in avatars and portraits, replaces the matching channel's Users,
        /// copies roles across, and handles the case where the current user is left alone in the
        /// channel.
        /// </summary>
        internal void SetChamberUserList(int chamberId, int channelId, List<ChamberUserView> userList, List<ChamberUserView> memberList) {
            foreach(KeyValuePair<int, ChamberData> cd in ChamberDataList) {
                if(cd.Value.Id == chamberId) {
                    AppCore.SyncInvoke(new ThreadStart(
                        delegate {
                            userList.ForEach(x => {
                                if(Manager.m.BufferedData.Avatars != null && Manager.m.BufferedData.Avatars.ContainsKey(x.ID)) x.Avatar = Manager.m.BufferedData.Avatars[x.ID];
                            });
                            if(Directory.Exists(ApplicationManager.AppStore.LocalAvatar)) {
                                foreach(var item in userList) {
                                    if(File.Exists(ApplicationManager.AppStore.LocalAvatar + "\\" + item.Avatar)) item.Portrait = ApplicationManager.AppStore.LocalAvatar + "\\" + item.Avatar;
                                }
                            }

                            foreach(Torridex.Service.Data.ChamberChannel chl in cd.Value.ChannelViewerSource) {
                                if(chl.ID == channelId) {
                                    // The channel gets a new ObservableCollection instance instead
                                    // of a changed one.
                                    chl.Users = new ObservableCollection<ChamberUserView>(userList);

                                    // Roles are copied by matching user id against memberList. A
                                    // user with no match keeps its own role.
                                    foreach(ChamberUserView cu1 in userList) {
                                        foreach(ChamberUserView cu2 in memberList) {
                                            if(cu1.ID == cu2.ID) {
                                                cu1.Role = cu2.Role;
                                                break;
                                            }
                                        }
                                    }
                                    break;
                                }
                            }

                            //채널에 하나의 뷰어만 존재 할 경우
                            if(userList.Count == 0) {
                                // userList excludes the current user (SetChamberUserProfiles
                                // passes the others), so a count of 0 means the user is alone. The
                                // role average equals Creator when memberList is only the user as
                                // Creator. Only-member or visitor gives the viewer branch. An
                                // empty memberList makes Average throw InvalidOperationException.
                                if((short)memberList.Average(x => x.Role) == (short)ChamberUserRole.Creator) {
                                    // Notify shows a tray notification and DeleteChannel asks to
                                    // delete the channel. Any other setting value does nothing.
                                    switch(AppData.PersonalSettings.OwnerEmptyChannelHandle) {
                                        case OwnerEmptyChannelHandle.Notify: MainWindow.Instance.TaskbarIcon.ShowNotification("채널 설정", "채널의 " + Cache.Retention.ChamberUser.Name + " 님 " + "혼자 남아 있습니다."); break;
                                        case OwnerEmptyChannelHandle.DeleteChannel: ChamberDataList[chamberId].ClientInteractionChamberData.ChannelDelete(channelId); break;
                                    }
                                }
                                else {
                                    switch(AppData.PersonalSettings.ViewerEmptyChannelHandle) {
                                        case ViewerEmptyChannelHandle.Notify: MainWindow.Instance.TaskbarIcon.ShowNotification("채널 설정", "채널의 " + Cache.Retention.ChamberUser.Name + " 님 " + "혼자 남아 있습니다."); break;
                                        // Move calls ReEnter on the same channel id that is being
                                        // reported as empty.
                                        case ViewerEmptyChannelHandle.Move: cd.Value.ClientInteractionChamberData.ReEnter(channelId); break;
                                    }
                                }
                            }
                        }), true);
                    // Only the first ChamberData with a matching Id is processed.
                    break;
                }
            }
        }

        /// <summary>
        /// 聊天室的用户（CHAMBER_USER_PROFILES）：换上用户列表（在线的、按身份排在前），记下自己的资料，再交给自己所在频道的用户列表
        /// （其他用户；频道的成员含自己，空频道的处理在其中）。
        /// </summary>
        internal static void SetChamberUserProfiles(int chamberId, List<ChamberUserView> users) {
            // A chamber with no ChamberData is ignored, so profiles arriving before Generate are
            // dropped.
            ChamberData cd;
            if(!ChamberDataList.TryGetValue(chamberId, out cd)) return;
            // self is found before the sort. Sort reorders the list in place, but self stays the
            // same object reference.
            ChamberUserView self = users.FirstOrDefault(x => x.ID == Manager.m.LoginAccount.Id);
            users.Sort(ChamberUserComparer.Instance);
            AppCore.SyncInvoke(new ThreadStart(() => {
                // The current user's row becomes both the retained chamber user and this chamber's
                // personal data.
                if(self != null) Cache.Retention.ChamberUser = cd.ChamberPersonalData = self;
                // 自己是不是拥有者（拥有者才有申请与黑名单），同身份的回复（UpdateChamberRole）一样记下
                if(self != null) Cache.Chamber.OwnerChambers[chamberId] = self.Role == (short)ChamberUserRole.Creator;
                // MemberList shares the sorted list instance that is also copied into
                // UserViewerSource.
                cd.MemberList = users;
                cd.UserViewerSource.Clear();
                users.ForEach(cd.UserViewerSource.Add);
                // 各频道的在线人数
                foreach(Torridex.Service.Data.ChamberChannel channel in cd.ChannelViewerSource) channel.OnlineNumber = users.Count(x => x.ChannelID == channel.ID);
            }), true);
            // This runs on the calling thread after the UI delegate and uses cd.ChannelId, the
            // channel the user is in.
            List<ChamberUserView> channelUsers = users.Where(x => x.ChannelID == cd.ChannelId).ToList();
            // The other users are passed as userList; self is removed by reference. All users of
            // the channel are passed as memberList, so memberList carries self's role for the
            // empty-channel check.
            new ChamberManager().SetChamberUserList(chamberId, cd.ChannelId, channelUsers.Where(x => x != self).ToList(), channelUsers);
            // 没有本地头像的用户：取其头像（GetChamberUserPortrait 的回复放到行上）
            users.Where(x => x.Portrait == null && Manager.m.BufferedData.ChamberUserPortraits.ContainsKey(x.ID)).ToList().ForEach(x => x.Portrait = Path.Combine(ApplicationManager.AppStore.LocalAvatar, x.ID.ToString()));
            // Portrait requests go out only for users still missing one after both local lookups.
            users.Where(x => x.Portrait == null).ToList().ForEach(x => Net.Current.GetChamberUserPortrait(x.ID));
        }

        /// <summary>
        /// A null chamberId updates the user in every chamber, and a value updates only that
        /// chamber. In both cases the user list and each channel's user list are updated.
        /// </summary>
        internal void SetChamberUserStatus(int id, ContactStatus status, int?chamberId) {
            if(chamberId == null) {
                foreach(KeyValuePair<int, ChamberData> cd in ChamberDataList) {
                    ChangeChamberUserStatus(id, status, cd.Value.UserViewerSource);

                    foreach(Torridex.Service.Data.ChamberChannel ch in cd.Value.ChannelViewerSource) {
                        ChangeChamberUserStatus(id, status, ch.Users);
                    }
                }
            }
            else {
                foreach(KeyValuePair<int, ChamberData> cd in ChamberDataList) {
                    if(cd.Key != (int)chamberId) continue;

                    ChangeChamberUserStatus(id, status, cd.Value.UserViewerSource);

                    foreach(Torridex.Service.Data.ChamberChannel ch in cd.Value.ChannelViewerSource) {
                        ChangeChamberUserStatus(id, status, ch.Users);
                    }
                }
            }
        }

        /// <summary>
        /// Only the first row with the id changes. A user not in the source is skipped.
        /// </summary>
        private static void ChangeChamberUserStatus(int id, ContactStatus status, ObservableCollection<ChamberUserView> source) {
            ChamberUserView userView = source.FirstOrDefault(x => x.ID == id);
            if(userView == null) return;
            userView.Status = status;
        }

        /// <summary>
        /// A chamberId of 0 adds the user everywhere, including each channel's user list. A
        /// specific id adds the user only to the cached view's users and the data's user list. No
        /// duplicate check is made, so repeating a call adds the row again.
        /// </summary>
        internal void SetChamberUser(int chamberId, ChamberUserView user) {
            if(chamberId == 0) {
                foreach(KeyValuePair<int, ChamberView> cv in Cache.Chamber.ChamberList) {
                    AddChamberUser(user, cv.Value.ID, cv.Value.Users);
                }
                foreach(KeyValuePair<int, ChamberData> cd in ChamberDataList) {
                    AddChamberUser(user, cd.Key, cd.Value.UserViewerSource);
                    foreach(Torridex.Service.Data.ChamberChannel chl in cd.Value.ChannelViewerSource) {
                        AddChamberUser(user, cd.Key, chl.Users);
                    }
                }
            }
            else {
                foreach(KeyValuePair<int, ChamberView> cv in Cache.Chamber.ChamberList) {
                    if(cv.Key == chamberId) {
                        AddChamberUser(user, chamberId, cv.Value.Users);
                        break;
                    }
                }
                foreach(KeyValuePair<int, ChamberData> cd in ChamberDataList) {
                    if(cd.Key != chamberId) continue;

                    AddChamberUser(user, cd.Key, cd.Value.UserViewerSource);
                    break;
                }
            }
        }

        /// <summary>
        /// When the added user is the logged-in account, its role sets OwnerChambers and
        /// LastChannelID is reset to 0. That path indexes ChamberDataList and throws if the chamber
        /// is absent there.
        /// </summary>
        private static void AddChamberUser(ChamberUserView user, int chamberId, ObservableCollection<ChamberUserView> source) {
            source.Add(user);

            if(user.ID == Manager.m.LoginAccount.Id) {
                // Role values outside these three cases leave OwnerChambers unchanged.
                switch((ChamberUserRole)user.Role) {
                    case ChamberUserRole.Creator: Cache.Chamber.OwnerChambers[chamberId] = true; break;
                    case ChamberUserRole.Member: Cache.Chamber.OwnerChambers[chamberId] = false; break;
                    case ChamberUserRole.Visitor: Cache.Chamber.OwnerChambers[chamberId] = false; break;
                }
                ChamberManager.ChamberDataList[chamberId].ChamberCore.LastChannelID = 0;
            }
        }

        /// <summary>
        /// 공중정원에 기존에 있던 유저들을 보임으로 처리 합니다.
        /// </summary>
        internal static void ReenterVirtualScene() {
            // Walks a snapshot of every ChamberData and asks each one's event handler to re-enter.
            ChamberDataList.Values.ToList().ForEach(x => x.PrivateEventHandler.ReEnter());
        }

        /// <summary>
        /// Messages are grouped into runs. A message joins the last group when both its ChatType
        /// and its sender Id match that group's last message; otherwise it starts a new group. For
        /// example, senders A, A, B give two groups. The window must be a ChamberClearWindow for
        /// the cast to work.
        /// </summary>
        private static void AddChamberMessage(DateTime chatTime, ChatMessageContent cmc, ThemeWindow chamberWindow) {
            AppCore.SyncInvoke(new ThreadStart(
                () => {
                    // Time and date use the current culture's short formats.
                    cmc.ChatTime = string.Format(chatTime.ToShortTimeString());
                    cmc.ChatDate = string.Format(chatTime.ToShortDateString());
                    cmc.ChatInit = ChatInit.Time;


                    ChamberClearWindow chamberClearWindow = chamberWindow as ChamberClearWindow;

                    // An empty manager list always starts the first group.
                    if(chamberClearWindow.ChamberStructureManager.ChamberDataContexts.ChatMessageManager.Count == 0) {
                        ChatMessageContentManager cis = new ChatMessageContentManager();
                        cis.AddChatMessageContent(cmc);
                        chamberClearWindow.ChamberStructureManager.ChamberDataContexts.ChatMessageManager.Add(cis);
                    }
                    else {
                        if(chamberClearWindow.ChamberStructureManager.ChamberDataContexts.ChatMessageManager.Last().ChatMessageContents.Last().ChatType != cmc.ChatType || chamberClearWindow.ChamberStructureManager.ChamberDataContexts.ChatMessageManager.Last().ChatMessageContents.Last().Id != cmc.Id) {
                            ChatMessageContentManager cis = new ChatMessageContentManager();
                            cis.AddChatMessageContent(cmc);
                            chamberClearWindow.ChamberStructureManager.ChamberDataContexts.ChatMessageManager.Add(cis);
                        }
                        else {
                            chamberClearWindow.ChamberStructureManager.ChamberDataContexts.ChatMessageManager.Last().AddChatMessageContent(cmc);
                        }
                    }
                }
                ), true);
        }

        /// <summary>
        /// Replays and drains a chamber's cached messages into its subscriber window. Unlike
        /// AddChamberData, it does not add them to ChatMessages or to the persisted record.
        /// </summary>
        internal void SetChamberMessageCache(int chamberId) {
            foreach(KeyValuePair<int, ChamberData> cd in ChamberDataList) {
                if(cd.Key != chamberId) continue;

                Dictionary<DateTime, ChatMessageContent> chamberMessages;
                if(Cache.Chamber.ChamberMessageCache.TryRemove(chamberId, out chamberMessages)) {
                    foreach(KeyValuePair<DateTime, ChatMessageContent> cmc in chamberMessages) {
                        AddChamberMessage(cmc.Key, cmc.Value, cd.Value.PrivateEventHandler.Subscribercw);
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Buffers a message for a chamber whose window is not open yet. When two messages share a
        /// time, the first is kept and the later one is ignored.
        /// </summary>
        internal void SetChamberMessageCache(int chamberId, DateTime chatTime, ChatMessageContent cmc) {
            Dictionary<DateTime, ChatMessageContent> chamberMessages = Cache.Chamber.ChamberMessageCache.GetOrAdd(chamberId, new Dictionary<DateTime, ChatMessageContent>());
            if(chamberMessages.ContainsKey(chatTime)) return;
            chamberMessages.Add(chatTime, cmc);
        }

        /// <summary>
        /// Each message is checked before it is stored, saved, shown and drawn as a speech bubble.
        /// </summary>
        internal void SetChamberMessage(int chamberId, DateTime chatTime, ChatMessageContent cmc) {
            foreach(KeyValuePair<int, ChamberData> cd in ChamberDataList) {
                // A message is skipped when the chamber does not match, its sender is not in the
                // chamber's user list, or a message with the same time is already stored.
                if(cd.Key != chamberId || cd.Value.UserViewerSource.Count(x => x.ID == cmc.Id) < 1 || cd.Value.ChatMessages.ContainsKey(chatTime)) continue;

                cd.Value.ChatMessages.Add(chatTime, cmc);

                ApplicationManager.AppStore.DataRecord.ChamberMessages.Add(new ChamberMessage() { BallTarget = cd.Value.Id, CreateTime = chatTime, Source = cmc.Id, Content = cmc });

                // The record is saved for every message that gets through the checks.
                AppResourceManager.SaveChamberMessages();
                AddChamberMessage(chatTime, cmc, cd.Value.PrivateEventHandler.Subscribercw);
                // 说话人头上的气泡
                if(cd.Value.PrivateEventHandler.Subscribercw != null && cd.Value.PrivateEventHandler.Subscribercw.Renderer.Engine != null) cd.Value.PrivateEventHandler.Subscribercw.Renderer.Append(cmc.Id, new List<string> { cmc.Content });
                break;
            }
        }

        /// <summary>
        /// Passing a null avatar keeps each user's current avatar.
        /// </summary>
        internal void UpdateUserProfile(Torridex.Service.Data.Contact contact) {
            UpdateUserProfile(contact, null);
        }

        /// <summary>
        /// Updates the user's rows in the cached chamber views, in each ChamberData's user list, in
        /// each channel's user list, and in the scene of any Hot chamber.
        /// </summary>
        internal void UpdateUserProfile(Torridex.Service.Data.Contact contact, long? avatar) {
            foreach(KeyValuePair<int, ChamberView> cv in Cache.Chamber.ChamberList) {
                SetChamberUserProfile(contact, avatar, cv.Value.Users);
            }
            foreach(KeyValuePair<int, ChamberData> cd in ChamberDataList) {
                SetChamberUserProfile(contact, avatar, cd.Value.UserViewerSource);
                // 打开着窗口（Hot）的聊天室：场景中这个用户的名字（与形象）
                if(cd.Value.ClientEventStatemachine.CurState is Hot) SetOnlinerProfile(cd.Value, contact, avatar);

                foreach(Torridex.Service.Data.ChamberChannel ch in cd.Value.ChannelViewerSource) {
                    SetChamberUserProfile(contact, avatar, ch.Users);
                }
            }
        }

        /// <summary>
        /// NoInlining keeps this method a separate call that the JIT does not merge into its
        /// caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void SetOnlinerProfile(ChamberData cd, Torridex.Service.Data.Contact contact, long? avatar) {
            ChamberClearWindow window = cd.PublicEventHandler.Publishercw;
            // The renderer is touched only after its engine exists.
            AppCore.SyncInvoke(new ThreadStart(() => { if(window.Renderer.Engine != null) window.Renderer.SetOnlinerProfile(contact, avatar); }), false);
        }

        /// <summary>
        /// Only the first row with the contact's id changes. The portrait path is rebuilt from the
        /// avatar value that results.
        /// </summary>
        private static void SetChamberUserProfile(Torridex.Service.Data.Contact contact, long? avatar, ObservableCollection<ChamberUserView> source) {
            ChamberUserView user = source.FirstOrDefault(x => x.ID == contact.ID);
            if(user == null) return;

            // Without a new avatar the user keeps the one shown.
            user.Avatar = avatar ?? user.Avatar;
            user.Name = contact.Name;
            user.Motto = contact.Signature;
            user.Gender = (sbyte)contact.Sex;

            if(Directory.Exists(ApplicationManager.AppStore.LocalAvatar)) {
                if(File.Exists(ApplicationManager.AppStore.LocalAvatar + "\\" + user.Avatar)) user.Portrait = ApplicationManager.AppStore.LocalAvatar + "\\" + user.Avatar;
            }
            // MyAvatarProfile comes from the separate LocalMyAvatar folder, built the same way
            // from the avatar id.
            if(Directory.Exists(ApplicationManager.AppStore.LocalMyAvatar)) {
                if(File.Exists(ApplicationManager.AppStore.LocalMyAvatar + "\\" + user.Avatar)) user.MyAvatarProfile = ApplicationManager.AppStore.LocalMyAvatar + "\\" + user.Avatar;
            }
        }

        /// <summary>
        /// Sets the user back to Member in the cached view and in the data's user list. Channel
        /// lists and OwnerChambers are left as they are.
        /// </summary>
        internal void RemoveChamberRole(int chamberId, int userId) {
            foreach(KeyValuePair<int, ChamberView> cv in Cache.Chamber.ChamberList) {
                if(cv.Key != chamberId) continue;

                cv.Value.Users.Where(c => c.ID == userId).ToList().ForEach(x => x.Role = (short)ChamberUserRole.Member);
            }
            foreach(KeyValuePair<int, ChamberData> cd in ChamberDataList) {
                if(cd.Key != chamberId) continue;

                cd.Value.UserViewerSource.Where(c => c.ID == userId).ToList().ForEach(x => x.Role = (short)ChamberUserRole.Member);
            }
        }

        /// <summary>
        /// Sets the given role in the same two places RemoveChamberRole uses. OwnerChambers is not
        /// changed here.
        /// </summary>
        internal void AddChamberRole(int chamberId, int userId, short role) {
            foreach(KeyValuePair<int, ChamberView> cv in Cache.Chamber.ChamberList) {
                if(cv.Key != chamberId) continue;

                cv.Value.Users.Where(c => c.ID == userId).ToList().ForEach(x => x.Role = role);
            }
            foreach(KeyValuePair<int, ChamberData> cd in ChamberDataList) {
                if(cd.Key != chamberId) continue;

                cd.Value.UserViewerSource.Where(c => c.ID == userId).ToList().ForEach(x => x.Role = role);
            }
        }

        /// <summary>
        /// Handles the logged-in user's own role in a chamber. The work is queued on the UI thread
        /// through the one-argument SyncInvoke.
        /// </summary>
        internal static void UpdateChamberRole(int chamberId, short role) {
            AppCore.SyncInvoke(new ThreadStart(
                () => {
                    switch((ChamberUserRole)role) {
                        case ChamberUserRole.Creator: Cache.Chamber.OwnerChambers[chamberId] = true; break;
                        case ChamberUserRole.Member: Cache.Chamber.OwnerChambers[chamberId] = false; break;
                        case ChamberUserRole.Visitor: Cache.Chamber.OwnerChambers[chamberId] = false; break;
                    }

                    ChamberView cv;
                    // OwnerChambers is updated even when the chamber is not in LazyTable. The
                    // overlap update and window refresh happen only when it is, and then
                    // ChamberWindowList must hold cv.ID.
                    if(Cache.LazyTable.ChamberTable.TryGetValue(chamberId, out cv)) {
                        // The queued entry carries only the chamber id.
                        Cache.LazyTable.OverlapUpdateChamber.Enqueue(new ChamberOverlapUpdate() { Id = chamberId });

                        ChamberWindowList[cv.ID].ChamberStructureManager.ChamberCore.UpdateChamberRoleHandle();
                    }
                }
                ));
        }

        /// <summary>
        /// The movement is written into the chamber's CharactarControl before
        /// UpdateChamberMoveHandle runs, so the handler reads the newest values for userId.
        /// Matching is done on ChamberData.Id.
        /// </summary>
        internal void SetOnlinerMovement(int chamberId, int userId, CharactarBehavior behavior, Float3 position, Float3? direction) {
            foreach(var item in ChamberDataList) {
                if(item.Value.Id != chamberId) continue;

                item.Value.CharactarControl.Position = position;
                item.Value.CharactarControl.Rotation = direction;
                item.Value.CharactarControl.CharactarBehavior = behavior;

                ChamberClearWindow window = item.Value.PublicEventHandler.Publishercw;
                window.ChamberStructureManager.ChamberCore.UpdateChamberMoveHandle(userId);

                break;
            }
        }

        /// <summary>
        /// The avatar changes in both caches, but only rows in ChamberData get Update set to true.
        /// </summary>
        internal void UpdateAvatar(int chamberId, int userId, long avatar) {

            foreach(KeyValuePair<int, ChamberView> cv in Cache.Chamber.ChamberList) {
                if(cv.Key != chamberId) continue;

                cv.Value.Users.Where(c => c.ID == userId).ToList().ForEach(x => x.Avatar = avatar);
            }
            foreach(KeyValuePair<int, ChamberData> cd in ChamberDataList) {
                if(cd.Key != chamberId) continue;

                cd.Value.UserViewerSource.Where(c => c.ID == userId).ToList().ForEach(x => {
                    x.Avatar = avatar;
                    x.Update = true;
                });
            }
        }

        /// <summary>
        /// Everything runs in one UI-thread delegate. It clears the channel window and tree view,
        /// decides whether to leave, and then removes the chamber view.
        /// </summary>
        internal void DisbandChamber(int chamberId) {
            AppCore.SyncInvoke(new ThreadStart(() => {
                if(AppCore.ContainsKey(CoreKey.ChamberChannel)) {
                    ChamberChannelWindow chamberChannlWindow = (ChamberChannelWindow)AppCore.Get(CoreKey.ChamberChannel);

                    chamberChannlWindow.ChamberManager.RemoveChamberChannelView(chamberId, 0);
                    chamberChannlWindow.SetMoveButtonInit();
                }

                MainWindow.Instance.ChamberListUserControl.TreeViewAllInstanceClear();

                bool clear = true;
                // This gives 0 when the chamber has no ChamberData.
                int channelId = ChamberManager.GetChamberChannelId(chamberId);

                // When the user is in a channel and the close alert is on, the notice is shown and
                // LeaveChamber is skipped. RemoveChamberView still runs, so the window stays
                // registered in ChamberWindowList.
                if(channelId > 0) {
                    if(AppData.PersonalSettings.IsAlert(Alert.ChamberChannelClose)) {
                        MainWindow.Instance.TaskbarIcon.ShowNotification("채널 폐쇄", "");
                        clear = false;
                    }
                }

                if(AppData.PersonalSettings.IsAlert(Alert.ChamberDelete)) MainWindow.Instance.TaskbarIcon.ShowNotification("채널 해체", "");

                // LeaveChamber finds the chamber (Disconnect) only before RemoveChamberView drops it
                if(clear) ChamberManager.LeaveChamber(chamberId, false);

                ChamberManager.RemoveChamberView(chamberId);
            }), false);
        }

        /// <summary>
        /// Removes the chamber from every group of the main list, from Cache.Chamber.ChamberList
        /// and from ChamberDataList. ChamberWindowList is left untouched.
        /// </summary>
        internal static void RemoveChamberView(int chamberId) {
            AppCore.SyncInvoke(new ThreadStart(
                () => {
                    foreach(Group group in MainWindow.Instance.ChamberListUserControl.RangeObservableCollection) {
                        // The break after the first removal avoids advancing the Where over a
                        // collection that was just changed.
                        foreach(ChamberView view in ((RangeObservableCollection<ChamberView>)group.Data).Where(x => x.ID == chamberId)) {
                            ((RangeObservableCollection<ChamberView>)group.Data).Remove(view);
                            break;
                        }
                    }
                }));
            Cache.Chamber.ChamberList.Remove(chamberId);
            ChamberManager.ChamberDataList.Remove(chamberId);
        }

        /// <summary>
        /// ChannelNumber is a byte cast of the count, so 300 channels would store 44.
        /// </summary>
        internal void SetChamberChannelList(int chamberId, List<Torridex.Service.Data.ChamberChannel> chamberChannelList) {
            foreach(KeyValuePair<int, ChamberView> cv in Cache.Chamber.ChamberList) {
                if(cv.Key != chamberId) continue;

                cv.Value.ChannelNumber = (byte)chamberChannelList.Count;
                break;
            }
            foreach(KeyValuePair<int, ChamberData> cd in ChamberDataList) {
                if(cd.Key != chamberId) continue;

                // SelecteCompare is true only while the collection is replaced.
                cd.Value.SelecteCompare = true;
                cd.Value.ChannelViewerSource = new ObservableCollection<Torridex.Service.Data.ChamberChannel>(chamberChannelList);
                cd.Value.SelecteCompare = false;
                break;
            }
        }

        /// <summary>
        /// Adds to the view's channel count and the data's channel list. The channel window is
        /// updated only when one is open.
        /// </summary>
        internal void CreateChamberChannel(int chamberId, Torridex.Service.Data.ChamberChannel chamberChannel) {
            foreach(KeyValuePair<int, ChamberView> cv in Cache.Chamber.ChamberList) {
                if(cv.Key != chamberId) continue;

                cv.Value.ChannelNumber++;
                break;
            }
            foreach(KeyValuePair<int, ChamberData> cd in ChamberDataList) {
                if(cd.Key != chamberId) continue;

                cd.Value.ChannelViewerSource.Add(chamberChannel);
                break;
            }
            if(AppCore.ContainsKey(CoreKey.ChamberChannel)) {
                ((ChamberChannelWindow)AppCore.Get(CoreKey.ChamberChannel)).ChamberManager.AddChannelItem(chamberChannel);
            }
        }

        /// <summary>
        /// Marks the channel for update. It stops quietly when the channel is unknown or no channel
        /// window is open.
        /// </summary>
        internal void UpdateChamberChannel(int chamberId, int channelId) {
            foreach(KeyValuePair<int, ChamberData> cd in ChamberDataList) {
                if(cd.Key != chamberId) continue;

                Torridex.Service.Data.ChamberChannel chamberChannel = cd.Value.ChannelViewerSource.FirstOrDefault(x => x.ID == channelId);
                if(chamberChannel == null) break;

                chamberChannel.Update = true;

                if(!AppCore.ContainsKey(CoreKey.ChamberChannel)) break;
                ((ChamberChannelWindow)AppCore.Get(CoreKey.ChamberChannel)).ChamberManager.UpdateChannelItem(chamberId, channelId);
                break;
            }
        }

        /// <summary>
        /// Acts only when the chamber is in Cache.Chamber.ChamberList.
        /// </summary>
        internal void InvalidChamberChannelHandle(int chamberId) {
            foreach(KeyValuePair<int, ChamberView> cv in Cache.Chamber.ChamberList) {
                if(cv.Key != chamberId) continue;

                // Leaves only when the chamber is in the view cache; showInformation true also
                // closes its window.
                AppCore.SyncInvoke(new ThreadStart(() => { ChamberManager.LeaveChamber(chamberId, true); }), false);
                break;
            }
        }

        internal void InvalidChamberUserHandle(int chamberId) {
            // 被踢出：离开，窗口关上
            InvalidChamberChannelHandle(chamberId);
        }

        internal void InvalidChamberHandle(int chamberId) {
            // 聊天室不在了：同解散
            DisbandChamber(chamberId);
        }

        /// <summary>
        /// Lowers the channel count, clears the channel from any channel manager for this chamber,
        /// and possibly hides the window. Then it drops the channel from the data and updates the
        /// open channel window if it shows this chamber.
        /// </summary>
        internal void DeleteChamberChannel(int chamberId, int channelId) {
            foreach(KeyValuePair<int, ChamberView> cv in Cache.Chamber.ChamberList) {
                if(cv.Key != chamberId) continue;

                cv.Value.ChannelNumber--;

                if(ChamberChannelManager.ChamberChannelList.ContainsKey(chamberId)) {
                    ChamberChannelManager.ChamberChannelList[chamberId].ChamberManager.RemoveChamberChannelView(cv.Key, channelId);
                }

                foreach(KeyValuePair<int, ChamberData> cd in ChamberDataList) {
                    if(cd.Key != chamberId) continue;

                    // The window is hidden when the logged-in user appears exactly once in the
                    // cached view's users. Indexing ChamberWindowList throws if the chamber has no
                    // window.
                    if(cv.Value.Users.Count(x => x.ID == Manager.m.LoginAccount.Id) == 1) {
                        AppCore.SyncInvoke(new ThreadStart(() => {
                            ChamberWindowList[cd.Value.Id].Hide();
                        }), true);
                    }

                    // An unknown channelId makes FirstOrDefault return null. Remove(null) then
                    // removes nothing.
                    cd.Value.ChannelViewerSource.Remove(cd.Value.ChannelViewerSource.FirstOrDefault(x => x.ID == channelId));
                    break;
                }

                if(AppCore.ContainsKey(CoreKey.ChamberChannel)) {
                    ChamberChannelWindow cc = ((ChamberChannelWindow)AppCore.Get(CoreKey.ChamberChannel));

                    // The open channel window is changed only when its selected view is this
                    // chamber.
                    if(cv.Value.ID == cc.SelectedChannelView.ID) {
                        AppCore.SyncInvoke(new ThreadStart(() => {
                            cc.ChamberManager.RemoveChamberChannelView(cv.Value.ID, channelId);
                        }), true);
                    }
                }
            }
        }

        /// <summary>
        /// The chamber's changing mark is cleared before its ChamberCore handles the change.
        /// ChamberDataList must hold the chamber.
        /// </summary>
        internal static void ChangeChamberChannel(int chamberId) {
            AppCore.SyncInvoke(new ThreadStart(() => {
                ChamberChannelItem.RemoveChangingChamberId(chamberId);
                ChamberManager.ChamberDataList[chamberId].ChamberCore.ChannelChangeEventHander();
            }), true);
        }

        internal void ChamberChannelFull(int chamberId) {
            AppCore.SyncInvoke(new ThreadStart(() => {
                ChamberChannelItem.RemoveChangingChamberId(chamberId);
                MainWindow.Instance.TaskbarIcon.ShowNotification("채널이 가득 차 있습니다.", "");
            }), true);
        }

        /// <summary>
        /// Unlike ChamberChannelFull, this runs directly on the calling thread without SyncInvoke.
        /// </summary>
        internal void InvalidChamberChannelPassword(int chamberId) {
            ChamberChannelItem.RemoveChangingChamberId(chamberId);
            MainWindow.Instance.TaskbarIcon.ShowNotification("잘못된 암호입니다.", "");
        }

        /// <summary>
        /// Ignores invites meant for other users. The window is built on the calling thread in both
        /// branches.
        /// </summary>
        internal void ChamberInvite(int userId, ChamberView chamberView, int channelId, string channelName) {
            if(userId != Manager.m.LoginAccount.Id) return;

            // The window is shown at once only when the main window is visible and the Answerphone
            // is running.
            if(MainWindow.Instance.IsVisible == true && Cache.SilverLampManager.Answerphone.IsRunning == true) {
                RemoteChamberInviteWindow window = new RemoteChamberInviteWindow(chamberView, channelId, channelName);
                window.Show();
            }
            else {
                RemoteChamberInviteWindow window = new RemoteChamberInviteWindow(chamberView, channelId, channelName);

                // A background thread checks every 100 ms until the main window is visible and
                // then shows the invite. Being a background thread, it does not keep the process
                // alive.
                new Thread(() => {
                    while(MainWindow.Instance.IsVisible == false) Thread.Sleep(100);

                    if(MainWindow.Instance.IsVisible == true) {
                        AppCore.SyncInvoke(new ThreadStart(() => {
                            window.Show();
                        }), false);
                    }
                }) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// This gives 0 for a chamber with no ChamberData.
        /// </summary>
        internal static int GetChamberChannelId(int chamberId) {
            if(!ChamberManager.ChamberDataList.ContainsKey(chamberId)) return 0;
            return ChamberManager.ChamberDataList[chamberId].ChannelId;
        }

        /// <summary>
        /// The state machine runs on the UI thread.
        /// </summary>
        internal static void ReenterChamberFinishHandle(ChamberData cd) {
            AppCore.SyncInvoke(new ThreadStart(() => {
                cd.ClientEventStatemachine.Execute();
            }), true);
        }

        internal static void RefreshChannelOnlineNumber() {
            MainWindow.Instance.ChamberListUserControl.RefreshChannelOnlineNumber();

            if(AppCore.ContainsKey(CoreKey.ChamberChannel)) {
                ((ChamberChannelWindow)AppCore.Get(CoreKey.ChamberChannel)).ChamberChannelUserControl.RefreshOnlineNumber();
            }
        }

        /// <summary>
        /// Unlike the overload without an id, this refreshes only this chamber in the channel
        /// window; the main list is refreshed in full.
        /// </summary>
        internal static void RefreshChannelOnlineNumber(int chamberId) {
            MainWindow.Instance.ChamberListUserControl.RefreshChannelOnlineNumber();

            if(AppCore.ContainsKey(CoreKey.ChamberChannel)) {
                ((ChamberChannelWindow)AppCore.Get(CoreKey.ChamberChannel)).ChamberChannelUserControl.RefreshOnlineNumber(chamberId);
            }
        }

        internal static void LeaveChamber(int chamberId, bool showInformation) {
            // Disconnect runs for an open chamber, and the window is closed only when showInformation is true.
            // 离开后聊天室从窗口、数据和缓存的列表中去掉，可以再次进入
            ChamberData cd;
            ChamberClearWindow window;
            // Disconnect runs before the entries are removed, while the ChamberData is still
            // reachable.
            if(ChamberDataList.TryGetValue(chamberId, out cd)) cd.Disconnect();
            ChamberWindowList.TryGetValue(chamberId, out window);
            // The window is taken out of the registry before Close, so a later Generate builds it
            // again from scratch.
            ChamberWindowList.Remove(chamberId);
            ChamberDataList.Remove(chamberId);
            Cache.Chamber.ChamberList.Remove(chamberId);
            // 被踢出：窗口关上（不再登记，隐藏的窗口不会再显示）；它的 Closed 再来离开时已无事可做
            if(window != null && showInformation == true) window.Close();
        }

        /// <summary>
        /// This throws KeyNotFoundException if the chamber has no ChamberData.
        /// </summary>
        internal static void FinishShareEmbeddedMediaHandle(int chamberId) {
            ChamberManager.ChamberDataList[chamberId].PrivateEventHandler.FinishShareEmbeddedMedia();
        }

        /// <summary>
        /// The call is ignored unless the chamber is open and in the Hot state.
        /// </summary>
        internal static void ShareGalleryEmbeddedMediaHandle(int chamberId, int channelId, int number, int userId, long syncTime, bool immediately) {
            if(!ChamberManager.ChamberDataList.ContainsKey(chamberId)) return;
            ChamberData cd = ChamberManager.ChamberDataList[chamberId];
            if(cd.ClientEventStatemachine.CurState is Hot == false) return;

            AppCore.SyncInvoke(new ThreadStart(() => {
                ChamberManager.ChamberDataList[chamberId].PrivateEventHandler.ShareGalleryEmbeddedMedia(channelId, number, userId, syncTime, immediately);
            }), false);
        }

        /// <summary>
        /// Like FinishShareEmbeddedMediaHandle, it indexes ChamberDataList without checking and
        /// runs on the calling thread.
        /// </summary>
        internal static void DeleteGalleryPicture(int chamberId, int channelId, int number) {
            ChamberManager.ChamberDataList[chamberId].PrivateEventHandler.DeleteGalleryPicture(channelId, number);
        }

        /// <summary>
        /// The call is ignored unless the chamber is open and Hot. Galleries are stored through
        /// AppCore before the handler reloads them.
        /// </summary>
        internal static void SetGalleryPictures(int chamberId, int channelId, List<SpecialGallery> specialGalleries) {
            if(!ChamberManager.ChamberDataList.ContainsKey(chamberId)) return;
            ChamberData cd = ChamberManager.ChamberDataList[chamberId];
            if(cd.ClientEventStatemachine.CurState is Hot == false) return;

            AppCore.SyncInvoke(new ThreadStart(() => {
                AppCore.SetSpecialGalleries(chamberId, channelId, specialGalleries);
                ChamberManager.ChamberDataList[chamberId].PrivateEventHandler.LoadSpecialGalleries();
            }), false);
        }

        /// <summary>
        /// The call is skipped until the main list's TreeView exists.
        /// </summary>
        internal static void RefreshChamber(int chamberId) {
            if(MainWindow.Instance.ChamberListUserControl.TreeView == null) return;

            AppCore.SyncInvoke(new ThreadStart(() => {
                MainWindow.Instance.ChamberListUserControl.Refresh(chamberId);
            }), false);
        }

        /// <summary>
        /// Names already in loadIndex are skipped. The first element whose Load is past TryAgain,
        /// or whose number is in SpecialGalleryLeakcage, is reset to Idle and sent to the chamber
        /// in Cache.Retention.ChamberId. Because of the break, at most one element is handled per
        /// call.
        /// </summary>
        internal static void UpdateGalleryElements(List<SpecialGallery> updatedGalleryElements) {
            foreach(SpecialGallery sg in updatedGalleryElements) {
                if(AppResourceManager.loadIndex.ContainsKey(sg.SeqName)) continue;
                if(sg.Load > LoadError.TryAgain || Cache.Chamber.SpecialGalleryLeakcage.ContainsKey(sg.SeqNumber)) {
                    Cache.Chamber.SpecialGalleryLeakcage.Remove(sg.SeqNumber);
                    AppResourceManager.loadIndex.Add(sg.SeqName, LoadStates.Idle);

                    if(!ChamberManager.ChamberDataList.ContainsKey(Cache.Retention.ChamberId)) break;

                    ChamberDataList[Cache.Retention.ChamberId].PrivateEventHandler.UpdateGalleryElement(sg);
                    break;
                }
            }
        }

        /// <summary>
        /// Deletes every file in the channel's GalleryElement folder,
        /// ChamberFolder\channelId\GalleryElement, whose name is not a kept SeqName, and removes
        /// its load state. For example, with kept {a, b} and files a, b and c, only c is deleted.
        /// Directory.GetFiles throws if the folder is missing.
        /// </summary>
        internal static void GarbageFileCollection(int chamberId, int channelId, List<SpecialGallery> specialGalleries) {
            List<string> leaveSeqNameList = specialGalleries.Select(x => x.SeqName).ToList();
            string[] directory = Directory.GetFiles(ChamberDataList[chamberId].PropertyTransfer.ChamberFolder + "\\" + channelId + "\\GalleryElement");
            foreach(string file in directory) {
                // The file name is the last segment after splitting the path on backslashes. It is
                // compared with SeqName as it is.
                string seqName = file.Split('\\').Last();
                if(leaveSeqNameList.Contains(seqName)) continue;
                File.Delete(file);

                AppResourceManager.loadIndex.Remove(seqName);
            }
        }
    }
}
