/*
 * Builds the 3D scene part of the chamber window: a graphics control above a row of action, avatar
 * and snapshot buttons, placed in SceneHost. The renderer is initialized when the control loads
 * its content. The chamber is joined either then, or later when the window's DataContext becomes a
 * ChamberData; a non-null Renderer.Engine is the readiness check used throughout. Joining enters
 * the current channel's scene, loads the users of that channel and subscribes to the ChamberData's
 * PrivateEventHandler events for reloads and gallery changes. Activation, visibility and closing
 * are passed on to the control, and closing leaves the virtual scene.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Torridex.Service;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// 聊天室窗口中的三维场景：图形控件、场景渲染器，以及动作、形象、快照按钮。
    /// </summary>
    public partial class ChamberClearWindow
    {
        /// <summary>
        /// 场景的图形控件（子窗口）。
        /// </summary>
        public GraphicsDeviceControl RoomHost { get; private set; }

        public ChamberRenderer Renderer { get; private set; }

        /// <summary>
        /// 场景与其按钮（放在窗口的 SceneHost 中）。
        /// </summary>
        public Grid RoomPanel { get; private set; }

        /// <summary>
        /// Must run after ChamberStructureManager exists, since it subscribes to ChamberCore
        /// events; the constructor calls it right after creating that manager.
        /// </summary>
        private void InitializeRoom()
        {
            RoomHost = new GraphicsDeviceControl { MinWidth = 480, MinHeight = 360 };
            // The popup content is created with no scene.
            Renderer = new ChamberRenderer(RoomHost, new ChamberContent(null)) { ChamberId = ChamberView.ID };

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Bottom };
            var behavior = new Button { Content = "动作", Margin = new Thickness(2) };
            behavior.Click += (sender, e) =>
            {
                BehaviorSelector.Instance.PlacementTarget = behavior;
                BehaviorSelector.Instance.Open();
            };
            var avatar = new Button { Content = StringResources.Instance.PersonalProfile, Margin = new Thickness(2) };
            avatar.Click += (sender, e) => EditAvatar();
            var snapshot = new Button { Content = "快照", Margin = new Thickness(2) };
            snapshot.Click += (sender, e) => Snapshot();
            buttons.Children.Add(behavior);
            buttons.Children.Add(avatar);
            buttons.Children.Add(snapshot);
            RoomPanel = new Grid();
            // Row 0 takes the remaining space for the scene, and row 1 sizes to the buttons.
            RoomPanel.RowDefinitions.Add(new RowDefinition());
            RoomPanel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RoomPanel.Children.Add(RoomHost);
            Grid.SetRow(buttons, 1);
            RoomPanel.Children.Add(buttons);
            SceneHost.Child = RoomPanel;

            // Calling JoinRoom here covers a DataContext set before the renderer was ready; the
            // DataContextChanged handler below skips that case and covers later changes.
            RoomHost.LoadContent += (sender, e) =>
            {
                Renderer.Initialize();
                var cd = DataContext as ChamberData;
                if (cd != null)
                    JoinRoom(cd);
                RoomHost.StartRender();
            };
            DataContextChanged += (sender, e) =>
            {
                if (Renderer.Engine != null && e.NewValue is ChamberData)
                    JoinRoom((ChamberData)e.NewValue);
            };
            Activated += (sender, e) => RoomHost.Activated();
            Deactivated += (sender, e) =>
            {
                RoomHost.Deactivated();
                Renderer.DeactivatedHandle();
            };
            Closed += (sender, e) =>
            {
                // Leaves only when the engine exists, matching the EnterVirtualScene calls that
                // EnterChannel makes once the renderer is ready.
                if (Renderer.Engine != null)
                    Net.Current.LeaveVirtualScene(ChamberView.ID);
                RoomHost.Dispose();
            };
            // 窗口隐藏时（被踢出、频道被删除）不再画，再显示时接着画
            IsVisibleChanged += (sender, e) =>
            {
                if (IsVisible)
                    RoomHost.StartRender();
                else
                    RoomHost.StopRender();
            };

            // 别人的移动与动作（ChamberManager.SetOnlinerMovement 记在 CharactarControl）
            ChamberStructureManager.ChamberCore.ChamberMoved += userId =>
            {
                // Position, rotation and behaviour are read from the single CharactarControl of
                // the ChamberData at the time of the event, and the moved user's ID is passed
                // alongside them.
                var cd = DataContext as ChamberData;
                if (cd != null && Renderer.Engine != null)
                    Renderer.SetOnlinerMovement(userId, cd.CharactarControl.CharactarBehavior, cd.CharactarControl.Position, cd.CharactarControl.Rotation);
            };
            ChamberStructureManager.ChamberCore.ChannelChanged += () =>
            {
                var cd = DataContext as ChamberData;
                if (cd != null && Renderer.Engine != null)
                    EnterChannel(cd);
            };
        }

        /// <summary>
        /// 进入聊天室的数据：频道的场景、用户的角色、图厅。
        /// </summary>
        private void JoinRoom(ChamberData cd)
        {
            // Enters the scene before subscribing, so the first load of users comes from
            // EnterChannel.
            EnterChannel(cd);
            // 用户列表整体换过（先清空再逐个加入）：全部加入之后才载入，自己的角色不被卸下重建
            if (cd.UserViewerSource != null)
                cd.UserViewerSource.CollectionChanged += (sender, e) => Dispatcher.BeginInvoke(new Action(() => LoadChannelOnliners(cd)));
            cd.PrivateEventHandler.ReEntered += () => LoadChannelOnliners(cd);
            // 频道列表（进入之后才到）换过：频道的场景、颜色与图厅重新载入
            cd.PrivateEventHandler.ChamberWindowItemSourceUpdated += () => EnterChannel(cd);
            cd.PrivateEventHandler.SpecialGalleriesLoaded += () =>
            {
                // Galleries apply to the channel the user is currently in; nothing changes if that
                // channel is missing or has no SpecialGallery.
                var channel = cd.ChannelViewerSource == null ? null : cd.ChannelViewerSource.FirstOrDefault(c => c.ID == cd.ChannelId);
                if (channel != null && channel.SpecialGallery != null)
                    Renderer.SetGalleryPictures(channel.SpecialGallery);
            };
            // Only the picture number is passed to the renderer.
            cd.PrivateEventHandler.GalleryPictureDeleted += (channelId, number) => Renderer.DeleteGalleryPicture(number);
            cd.PrivateEventHandler.GalleryEmbeddedMediaShared += (channelId, number, userId, syncTime, immediately) => Renderer.ShareGalleryEmbeddedMediaHandle(number);
        }

        private void EnterChannel(ChamberData cd)
        {
            // Null when there is no channel list yet or when the current ChannelId is not in it.
            var channel = cd.ChannelViewerSource == null ? null : cd.ChannelViewerSource.FirstOrDefault(c => c.ID == cd.ChannelId);
            // 进入频道的三维场景（服务器的 EnterVirtualScene；关窗时 LeaveVirtualScene）
            Net.Current.EnterVirtualScene(cd.Id);
            // Without a channel the scene number is 0 and the colour is null; a channel with no
            // Scene also gives 0. The position passed is the zero vector.
            Renderer.EnterScene(channel == null ? 0 : channel.Scene ?? 0, channel == null ? null : channel.Color, Microsoft.Xna.Framework.Vector3.Zero);
            if (cd.UserViewerSource != null)
                LoadChannelOnliners(cd);
            // 图厅（服务器的回复 GET_GALLERY_ELEMENTS），回到 ChamberManager.SetGalleryPictures
            Net.Current.GetGalleryElements(cd.Id, cd.ChannelId);
        }

        /// <summary>
        /// 场景中的角色：所在频道的用户（聊天室的用户列表含各频道的用户）。
        /// </summary>
        private void LoadChannelOnliners(ChamberData cd)
        {
            // The renderer gets a new collection holding only the users whose ChannelID equals the
            // current channel; later list changes reach it only through another reload.
            if (Renderer.Engine != null)
                Renderer.LoadOnliner(new System.Collections.ObjectModel.ObservableCollection<ChamberUserView>(cd.UserViewerSource.Where(u => u.ChannelID == cd.ChannelId)));
        }

        /// <summary>
        /// 修改自己的形象：确定后发给服务器，回复到达时换上（IncomingDispatch）。
        /// </summary>
        private void EditAvatar()
        {
            var cd = DataContext as ChamberData;
            // Self is the entry whose ID is the logged-in account, and its Avatar (0 when the
            // entry is absent or the value is null) becomes the editor's starting value.
            var self = cd == null || cd.UserViewerSource == null ? null : cd.UserViewerSource.FirstOrDefault(u => u.ID == LoginAccount.Instance.Id);
            // The callback sends whatever avatar the editor instance holds when the user confirms.
            ChamberPersonalProfile.Show(state => Net.Current.UpdateAvatar(ChamberPersonalProfile.Instance.Avatar), null, self == null ? 0 : self.Avatar ?? 0);
        }

        /// <summary>
        /// 场景的快照：每天的第一次记下日期（StressChamberSnapshotConfig），然后分享到微博。
        /// </summary>
        private void Snapshot()
        {
            var gd = Renderer.GraphicsDevice;
            if (gd == null)
                return;
            // The date is written only when the last recorded click was not today, and the config
            // is created if none is loaded yet.
            if (!StressChamberSnapshotConfig.IsSameDayClick())
            {
                StressChamberSnapshotConfig.Instance = StressChamberSnapshotConfig.Instance ?? new StressChamberSnapshotConfig();
                StressChamberSnapshotConfig.Instance.ClickDate = DateTime.Now;
                StressChamberSnapshotConfig.Save();
            }
            // The copy uses the back buffer's own size: for example, 480 by 360 gives 172,800
            // pixels and 691,200 bytes.
            int w = gd.PresentationParameters.BackBufferWidth, h = gd.PresentationParameters.BackBufferHeight;
            var data = new Microsoft.Xna.Framework.Color[w * h];
            gd.GetBackBufferData(data);
            var bgra = new byte[w * h * 4];
            // Each XNA Color is written as B, G, R with alpha forced to 255. For example, R 10, G
            // 20, B 30 becomes the bytes 30, 20, 10, 255, which matches Bgra32.
            for (int i = 0; i < data.Length; i++)
            {
                bgra[i * 4] = data[i].B;
                bgra[i * 4 + 1] = data[i].G;
                bgra[i * 4 + 2] = data[i].R;
                bgra[i * 4 + 3] = 255;
            }
            // The stride is w * 4 bytes per row at 96 dpi, and the chamber ID goes with the image
            // to the share window.
            MicroblogShare.Show(BitmapSource.Create(w, h, 96, 96, PixelFormats.Bgra32, null, bgra, w * 4), ChamberView.ID);
        }
    }
}
