using System.Collections.Generic;
using System.Collections.ObjectModel;


using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// Holds one chamber's data for the client: its id, channel, the current user's own view, enter
    /// state and the member and channel lists.
    /// </summary>
    public class ChamberData
    {
        public int Id { get; set; }

        public int ChannelId { get; set; }

        public ChamberUserView ChamberPersonalData { get; set; }

        public ChamberEnterState EnterState { get; set; }

        public ObservableCollection<ChamberUserView> UserViewerSource { get; set; }
        /// <summary>
        /// A plain list, so changes here raise no collection notifications, unlike the two
        /// observable sources.
        /// </summary>
        public List<ChamberUserView> MemberList { get; set; }

        public ObservableCollection<ChamberChannel> ChannelViewerSource { get; set; }
    }
}
