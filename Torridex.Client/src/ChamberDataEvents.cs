/*
 * Holds the helpers that belong to a ChamberData. These are references to the publishing and
 * subscribing windows, a set of events each raised by one method, requests sent to the server
 * through Net, a character's pose, a small state machine and the chamber's local folder. Each
 * raise method does nothing when no one is subscribed. The events carry no sender, so subscribers
 * capture what they need when they subscribe.
 */
using System;
using System.IO;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// 发布聊天室事件的窗口。
    /// </summary>
    public class PublicEventHandler
    {
        public ChamberClearWindow Publishercw { get; set; }
    }

    /// <summary>
    /// 聊天室数据变化时通知订阅的窗口（Subscribercw）：每个方法引发对应的事件。
    /// </summary>
    public class PrivateEventHandler
    {
        public ChamberClearWindow Subscribercw { get; set; }

        /// <summary>
        /// The chamber window subscribes to these in JoinRoom (reloads and gallery changes) and in
        /// its DataContextChanged handler (list rebinding and title).
        /// </summary>
        public event Action ReEntered;
        public event Action ChamberWindowItemSourceUpdated;
        public event Action ChamberViewWindowItemSourceUpdated;
        public event Action EmbeddedMediaShareFinished;
        public event Action<int, int, int, long, bool> GalleryEmbeddedMediaShared;
        public event Action<int, int> GalleryPictureDeleted;
        public event Action SpecialGalleriesLoaded;
        public event Action<SpecialGallery> GalleryElementUpdated;

        /// <summary>
        /// 重新进入场景：原有的用户重新显示。
        /// </summary>
        public void ReEnter()
        {
            Raise(ReEntered);
        }

        public void UpdateChamberWindowItemSource()
        {
            Raise(ChamberWindowItemSourceUpdated);
        }

        public void UpdateChamberViewWindowItemSource()
        {
            Raise(ChamberViewWindowItemSourceUpdated);
        }

        public void FinishShareEmbeddedMedia()
        {
            Raise(EmbeddedMediaShareFinished);
        }

        public void ShareGalleryEmbeddedMedia(int channelId, int number, int userId, long syncTime, bool immediately)
        {
            // The five arguments are passed through unchanged; the scene handler uses only number.
            var handler = GalleryEmbeddedMediaShared;
            if (handler != null)
                handler(channelId, number, userId, syncTime, immediately);
        }

        public void DeleteGalleryPicture(int channelId, int number)
        {
            var handler = GalleryPictureDeleted;
            if (handler != null)
                handler(channelId, number);
        }

        public void LoadSpecialGalleries()
        {
            Raise(SpecialGalleriesLoaded);
        }

        public void UpdateGalleryElement(SpecialGallery sg)
        {
            var handler = GalleryElementUpdated;
            if (handler != null)
                handler(sg);
        }

        /// <summary>
        /// The delegate arrives as an argument, that is as a copy, so a handler removed after the
        /// call begins cannot cause a null call.
        /// </summary>
        static void Raise(Action handler)
        {
            if (handler != null)
                handler();
        }
    }

    /// <summary>
    /// 客户端对聊天室的操作（经 Net 发给服务器）。
    /// </summary>
    public class ClientInteractionChamberData
    {
        private readonly ChamberData _cd;

        public ClientInteractionChamberData(ChamberData cd)
        {
            _cd = cd;
        }

        public void ChannelDelete(int channelId)
        {
            // Requests carry this ChamberData's Id; their results come back from the server, not
            // as return values.
            Net.Current.DeleteChamberChannel(_cd.Id, channelId);
        }

        /// <summary>
        /// 重新进入聊天室的这个频道。
        /// </summary>
        public void ReEnter(int channelId)
        {
            // Sends EnterChamber for this chamber with the given channel.
            Net.Current.EnterChamber(_cd.Id, channelId);
        }
    }

    /// <summary>
    /// 一个角色的位置、朝向与行为。
    /// </summary>
    public class CharactarControl
    {
        public Float3 Position { get; set; }

        /// <summary>
        /// Null when no rotation is known; Position, not being nullable, always holds a value.
        /// </summary>
        public Float3? Rotation { get; set; }

        public CharactarBehavior CharactarBehavior { get; set; }
    }

    /// <summary>
    /// 聊天室在客户端的状态；Execute 执行当前状态。
    /// </summary>
    public class ClientEventStatemachine
    {
        public ClientEventState CurState { get; set; }

        /// <summary>
        /// With no current state nothing happens; the state receives the machine, through which it
        /// can set CurState.
        /// </summary>
        public void Execute()
        {
            if (CurState != null)
                CurState.Execute(this);
        }
    }

    public abstract class ClientEventState
    {
        public abstract void Execute(ClientEventStatemachine statemachine);
    }

    /// <summary>
    /// 已进入聊天室、场景在运行：图厅的更新在这个状态下才接收。
    /// </summary>
    public class Hot : ClientEventState
    {
        public event Action Executed;

        public override void Execute(ClientEventStatemachine statemachine)
        {
            // Only raises Executed, so running this state runs whatever subscribers are attached.
            var handler = Executed;
            if (handler != null)
                handler();
        }
    }

    /// <summary>
    /// 聊天室在本地的文件位置。
    /// </summary>
    public class PropertyTransfer
    {
        private readonly ChamberData _cd;

        public PropertyTransfer(ChamberData cd)
        {
            _cd = cd;
        }

        /// <summary>
        /// 聊天室目录下以聊天室号命名的目录。
        /// </summary>
        public string ChamberFolder
        {
            // Falls back to the application's base directory when AppPath.Chamber is null.
            // Example: chamber 42 gives the folder named 42 under that path.
            get { return Path.Combine(AppPath.Chamber ?? AppDomain.CurrentDomain.BaseDirectory, _cd.Id.ToString()); }
        }
    }
}
