/*
 * Holds one chamber's client-side state: its ids, the user's own view and enter state, member and
 * channel collections, received chat messages, and the handler, state-machine and transfer objects
 * that work on it. The constructor hands this instance to ClientInteractionChamberData and
 * PropertyTransfer, so both reach the same shared state. ChamberCore is read through
 * PublicEventHandler, and Disconnect ends the visit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;


using Torridex.Service.Data;

namespace Torridex.Client
{
    public class ChamberData
    {
        public int Id { get; set; }

        public int ChannelId { get; set; }

        public ChamberUserView ChamberPersonalData { get; set; }

        public ChamberEnterState EnterState { get; set; }

        public ObservableCollection<ChamberUserView> UserViewerSource { get; set; }
        public List<ChamberUserView> MemberList { get; set; }

        public ObservableCollection<ChamberChannel> ChannelViewerSource { get; set; }

        /// <summary>
        /// 收到的消息，按发送时间。
        /// </summary>
        public Dictionary<DateTime, ChatMessageContent> ChatMessages = new Dictionary<DateTime, ChatMessageContent>();

        /// <summary>
        /// 频道列表正在整体替换。
        /// </summary>
        public bool SelecteCompare { get; set; }

        /// <summary>
        /// 某个用户最近一次的移动（UpdateChamberMoveHandle 读取）。
        /// </summary>
        public CharactarControl CharactarControl = new CharactarControl();

        public PublicEventHandler PublicEventHandler = new PublicEventHandler();

        public PrivateEventHandler PrivateEventHandler = new PrivateEventHandler();

        public ClientInteractionChamberData ClientInteractionChamberData { get; private set; }

        public ClientEventStatemachine ClientEventStatemachine = new ClientEventStatemachine();

        public PropertyTransfer PropertyTransfer { get; private set; }

        public ChamberData()
        {
            // Field initializers have already run here, so both helpers see the handlers and state
            // machine created above.
            ClientInteractionChamberData = new ClientInteractionChamberData(this);
            PropertyTransfer = new PropertyTransfer(this);
        }

        /// <summary>
        /// 聊天室窗口的核心（窗口打开之前为 null）。
        /// </summary>
        public ChamberCore ChamberCore
        {
            // Only Publishercw is null-checked; ChamberStructureManager is dereferenced without a
            // check once Publishercw exists.
            get { return PublicEventHandler.Publishercw == null ? null : PublicEventHandler.Publishercw.ChamberStructureManager.ChamberCore; }
        }

        /// <summary>
        /// 离开聊天室。
        /// </summary>
        public void Disconnect()
        {
            // The state is cleared locally before the leave request goes out, so it reads as not
            // entered even if no reply comes back.
            EnterState = ChamberEnterState.None;
            Net.Current.LeaveChamber(Id);
        }
    }
}
