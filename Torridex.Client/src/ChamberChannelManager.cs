/*
 * Keeps the locally saved chamber channels in one shared instance. ChamberChannels holds channel
 * records keyed by channel ID, and DataDictionary holds, per chamber, a list of entries built from
 * CHAMBER_CHANNEL rows. Reading a row returns the channel record and refreshes the chamber's list.
 * The record reaches ChamberChannels only when SetChamberPasswordStruct is called.
 * ChamberChannelList instead derives the open channel window from AppCore's registry.
 */
using System.Collections.Generic;
using System.Data.SqlServerCe;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// 本地保存的聊天室频道（CHAMBER_CHANNEL）及其密码、图厅。DataDictionary 按聊天室号列出其频道。
    /// </summary>
    public class ChamberChannelManager
    {
        static readonly ChamberChannelManager _instance = new ChamberChannelManager();

        public static ChamberChannelManager GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// 打开的频道窗口（按聊天室号）：登记在 AppCore（CoreKey.ChamberChannel）的那一个，按它所列的聊天室。
        /// </summary>
        public static Dictionary<int, ChamberChannelWindow> ChamberChannelList
        {
            get
            {
                // A new dictionary is built on every read and holds at most one window: the one
                // registered under CoreKey.ChamberChannel, keyed by its selected view's ID.
                // Editing the result changes nothing stored.
                var list = new Dictionary<int, ChamberChannelWindow>();
                ChamberChannelWindow window = AppCore.ContainsKey(CoreKey.ChamberChannel) ? (ChamberChannelWindow)AppCore.Get(CoreKey.ChamberChannel) : null;
                if (window != null && window.SelectedChannelView != null)
                    list[window.SelectedChannelView.ID] = window;
                return list;
            }
        }

        public Dictionary<int, List<RecommendedChamberView>> DataDictionary = new Dictionary<int, List<RecommendedChamberView>>();

        /// <summary>
        /// 频道（按频道号）：密码与图厅。
        /// </summary>
        public Dictionary<int, ChamberChannel> ChamberChannels = new Dictionary<int, ChamberChannel>();

        /// <summary>
        /// CHAMBER_CHANNEL 的一行：Id 为聊天室号，Name 为聊天室名。
        /// </summary>
        public ChamberChannel DBReaderToChamberPasswordStruct(SqlCeDataReader reader)
        {
            var cc = new ChamberChannel
            {
                ChamberID = reader.GetInt32(reader.GetOrdinal("Id")),
                ID = reader.GetInt32(reader.GetOrdinal("ChannelId")),
                Name = reader.GetString(reader.GetOrdinal("ChannelName")),
                Icon = reader.GetString(reader.GetOrdinal("Icon")),
                Password = reader.GetString(reader.GetOrdinal("password")),
            };
            // Removing any entry with the same channel ID first means rereading a row replaces
            // that entry instead of duplicating it.
            Channels(cc.ChamberID).RemoveAll(x => x.ChannelId == cc.ID);
            Channels(cc.ChamberID).Add(new RecommendedChamberView
            {
                Id = cc.ChamberID,
                Name = reader.GetString(reader.GetOrdinal("Name")),
                Icon = cc.Icon,
                ChannelId = cc.ID,
                ChannelName = cc.Name
            });
            return cc;
        }

        public void SetChamberPasswordStruct(ChamberChannel cc)
        {
            ChamberChannels[cc.ID] = cc;
        }

        /// <summary>
        /// 聊天室的频道列表（没有则建一个空的）。
        /// </summary>
        List<RecommendedChamberView> Channels(int chamberId)
        {
            List<RecommendedChamberView> channels;
            // Creates and stores an empty list on first use, so callers can add to it without
            // checking.
            if (!DataDictionary.TryGetValue(chamberId, out channels))
                DataDictionary[chamberId] = channels = new List<RecommendedChamberView>();
            return channels;
        }

        /// <summary>
        /// 聊天室多了一个频道。
        /// </summary>
        public void AddChamberChannel(int chamberId, string channelName, int channelId)
        {
            var channels = Channels(chamberId);
            // Adds without checking for an existing entry with this channel ID, and leaves Name
            // and Icon unset.
            channels.Add(new RecommendedChamberView { Id = chamberId, ChannelId = channelId, ChannelName = channelName });
        }
    }
}
