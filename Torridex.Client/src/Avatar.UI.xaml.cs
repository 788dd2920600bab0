/*
 * Runs a modal dialog for picking a character's sex, hair and body, drawn with XNA inside a
 * GraphicsDeviceControl hosted by a ThemeWindow. Show builds the window and stores the dialog in
 * the static Instance, applies the sex read from the incoming avatar value, and then blocks in
 * ShowDialog. LoadContent hooks the control's Render and LoadContent events. The LoadContent
 * handler creates the device objects and the character, attaches per-frame drawing to
 * CompositionTarget.Rendering, and then runs the setup that builds the background and the hair and
 * body counts. Activated and Deactivated attach and detach that frame hook. OK packs the selection
 * into Avatar and runs the callback.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Torridex.Service;
using Torridex.Service.Data;
using Torridex.Renderer;

namespace Torridex.Client
{
    public partial class ChamberPersonalProfile : UserControl, IWindowContent
    {
        private ThemeWindow _host;
        private GraphicsDeviceControl _gdc;
        private GraphicsDevice _gd;
        private ContentManager _cm;
        private SpriteBatch _canvas;
        /// <summary>
        /// A flat texture filled with the theme background colour, drawn behind the character; it
        /// stays null when no presentation source is found.
        /// </summary>
        private Texture2D _avatarBackground;
        private int _hairCount;
        /// <summary>
        /// Each key is a running number from 1, and each value is a body index that restarts at 0
        /// for the female bodies.
        /// </summary>
        private SortedList<int, int> _bodyTextureList;
        private int _bodyCount;
        private int _hairIndex;
        private int _bodyIndex;
        private int _bodyTextureIndex;
        private bool _isMale;
        private Charactar _charactar;
        private Torridex.SkeletalAnimation.SkeletalAnimationManager _skeletalAnimationManager;
        private Matrix _projection;
        private Matrix _view;
        /// <summary>
        /// Byte buffer that Apply fills with the packed selection before converting it into Avatar.
        /// </summary>
        private byte[] _avatarData;

        /// <summary>
        /// Set by Show and read by the static Close, so only the most recently shown dialog can be
        /// closed through it.
        /// </summary>
        public static ChamberPersonalProfile Instance;

        /// <summary>
        /// Invoked by Apply with CallbackState after Avatar has been updated; a null callback is
        /// skipped.
        /// </summary>
        public Action<object> Callback
        {
            get
            {
                return _Callback;
            }
            set
            {
                _Callback = value;
            }
        }

        private Action<object> _Callback;

        public object CallbackState
        {
            get
            {
                return _CallbackState;
            }
            set
            {
                _CallbackState = value;
            }
        }

        private object _CallbackState;

        /// <summary>
        /// On entry, this is the value passed to the character when it is created and loaded; Apply
        /// overwrites it with the packed selection.
        /// </summary>
        public long Avatar
        {
            get
            {
                return _Avatar;
            }
            set
            {
                _Avatar = value;
            }
        }

        private long _Avatar;

        public ChamberPersonalProfile()
        {
            InitializeComponent();
        }

        #region Avatar
        /// <summary>
        /// Each button forwards a flag: true selects male or the next item, false selects female or
        /// the previous item.
        /// </summary>
        private void ButtonFemale_Click(object sender, RoutedEventArgs e)
        {
            ChangeSex(false);
        }

        private void ButtonMale_Click(object sender, RoutedEventArgs e)
        {
            ChangeSex(true);
        }

        private void ButtonBodyPrevious_Click(object sender, RoutedEventArgs e)
        {
            ChangeBody(false);
        }

        private void ButtonBodyNext_Click(object sender, RoutedEventArgs e)
        {
            ChangeBody(true);
        }

        private void ButtonHairPrevious_Click(object sender, RoutedEventArgs e)
        {
            ChangeHair(false);
        }

        private void ButtonHairNext_Click(object sender, RoutedEventArgs e)
        {
            ChangeHair(true);
        }
        #endregion

        #region Initialize
        private void ChamberPersonalProfile_Loaded(object sender, RoutedEventArgs e)
        {
            _host = Parent as ThemeWindow;
            _host.Title = StringResources.Instance.PersonalProfile;
            _host.Deactivated += new EventHandler(DeactivatedHandle);
            _host.Activated += new EventHandler(ActivatedHandle);

            // FromVisual returns null when this control is not part of a presentation source; in
            // that case, no background texture is made.
            var presentSource = PresentationSource.FromVisual(this);
            int hairCount = 0;

            // Male hair textures 1 pixel wide or less are not counted, and each one rebuilds the
            // background texture. Counting runs up to 9. If a tenth counted male hair is reached,
            // the count drops back to 0 and the loop stops, so the female loop then counts again
            // from zero.
            foreach (Texture2D hair in Charactar.MaleHairs)
            {
                if (hair.Width <= 1)
                {
                    if (presentSource != null)
                    {
                        System.Windows.Media.Matrix m = presentSource.CompositionTarget.TransformToDevice;
                        // Screen sizes that read as zero fall back to 1920 by 1080.
                        int w = (int) SystemParameters.FullPrimaryScreenWidth;
                        w = w == 0 ? 1920 : w;
                        int h = (int) SystemParameters.FullPrimaryScreenHeight;
                        h = h == 0 ? 1080 : h;
                        double aspectRatio = (double) w / h;
                        // Aspect ratio measured in device pixels. When it is wider than the
                        // logical ratio, the width is cut to match; with 1920x1080 and scales of
                        // 1.25 and 1.0, deviceAspectRatio is about 1.42 against 1.78, so nothing changes.
                        double deviceAspectRatio = w / m.M11 / (h / m.M22);
                        if (deviceAspectRatio > aspectRatio)
                        {
                            w = (int) (h * aspectRatio);
                            w = w == 0 ? 1920 : w;
                        }
                        // One int per pixel, each set to the theme's background colour, fills the
                        // whole texture.
                        _avatarBackground = new Texture2D(_gd, w, h, false,
                            SurfaceFormat.Color);

                        int[] pixel = new int[w * h];
                        for (int i = 0; i < pixel.Length; i++)
                        {
                            pixel[i] = (int) ThemeConfiguration.CurrenetConfiguration.BackgroundColor;
                        }
                        _avatarBackground.SetData(pixel);
                    }
                    continue;
                }

                if (hairCount < 9)
                {
                    hairCount++;
                }
                else
                {
                    hairCount = 0;
                    break;
                }
            }

            // Female hairs are added to the same count, which stops rising at 9 without resetting.
            foreach (Texture2D hair in Charactar.FemaleHairs)
            {
                if (hair.Width <= 1)
                {
                    continue;
                }

                if (hairCount < 9)
                {
                    hairCount++;
                }
                else
                {
                    break;
                }
            }

            _hairCount = hairCount;
            // With 3 male and 2 female bodies, the list becomes {1:0, 2:1, 3:2, 4:0, 5:1}, and
            // _bodyCount is 5.
            _bodyTextureList = new SortedList<int, int>();

            for (int i = 0; i < Charactar.MaleBodys.Length; i++)
            {
                _bodyTextureList.Add(_bodyTextureList.Count + 1, i);
            }

            for (int i = 0; i < Charactar.FemaleBodys.Length; i++)
            {
                _bodyTextureList.Add(_bodyTextureList.Count + 1, i);
            }

            _bodyCount = _bodyTextureList.Count;

            // The indices are reset before the sex is applied, so ChangeSex starts from the first
            // hair and the last male body.
            InitializeAvatar();
            ChangeSex(_isMale);
            _cm.RootDirectory = "Content";
        }

        private void InitializeAvatar()
        {
            _hairIndex = 0;
            // The body selection starts at the last male body, for example index 2 when there are
            // 3 male bodies.
            _bodyIndex = Charactar.MaleBodys.Length - 1;
            _bodyTextureIndex = 0;
        }
        #endregion

        #region Common events
        /// <summary>
        /// Detaching the frame hook stops drawing while the window is not active.
        /// </summary>
        private void DeactivatedHandle(object sender, EventArgs e)
        {
            System.Windows.Media.CompositionTarget.Rendering -= new EventHandler(CompositionTarget_Rendering);
        }

        private void ActivatedHandle(object sender, EventArgs e)
        {
            // Taken off first, so it stays attached once (LoadContent attached it already).
            System.Windows.Media.CompositionTarget.Rendering -= new EventHandler(CompositionTarget_Rendering);
            System.Windows.Media.CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);
        }

        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            // The control raises Render and presents the frame.
            GraphicsDeviceControl.InternalRender();
        }

        private void Update(object sender, GraphicsDeviceEventArgs e)
        {
            _isMale = _charactar.IsMale;
        }

        private void Render(object sender, GraphicsDeviceEventArgs e)
        {
            // The target is cleared to transparent, and the 2D background is drawn with
            // non-premultiplied alpha. The blend state is then set to Opaque for the 3D character.
            _gd.Clear(ClearOptions.Target, Color.Transparent, 0, 0);
            _gd.BlendState = BlendState.NonPremultiplied;

            _canvas.Begin();

            if (_avatarBackground != null)
                _canvas.Draw(_avatarBackground, Vector2.Zero, Color.White);

            _canvas.End();

            _gd.BlendState = BlendState.Opaque;
            // The stand action is forced every frame, so the preview always shows the standing
            // pose.
            _charactar.Action = CharactarBehavior.stand;
            // 蒙皮变换只在骨骼动画的 Update 中算出：不算就画不出角色
            _charactar.Update(e.GameTime, null);
            _charactar.Draw(_view, _projection);
        }
        #endregion

        #region Buttons
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel closes without calling Apply, so Avatar and the callback are left untouched.
            Close();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            Apply();
            Close();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Appends six fields in this order: hair index, body texture index, body index, sex flag
        /// (1 for male), body count and hair count. Each cast to byte keeps only the low 8 bits. If
        /// each field yields one byte, two zero bytes pad the buffer to the eight bytes that
        /// BitConverter.ToInt64 reads in the machine's byte order.
        /// </summary>
        private void Apply()
        {
            _avatarData = ((byte) _hairIndex).ToBytes();
            _avatarData = _avatarData.Combine(((byte) _bodyTextureIndex).ToBytes());
            _avatarData = _avatarData.Combine(((byte) _bodyIndex).ToBytes());
            _avatarData = _avatarData.Combine(_isMale ? new byte[] { 1 } : new byte[] { 0 });
            _avatarData = _avatarData.Combine(((byte) _bodyCount).ToBytes());
            _avatarData = _avatarData.Combine(((byte) _hairCount).ToBytes());
            // Example: hair 2, texture 0, body 1, male, 5 bodies and 9 hairs give the bytes 02 00
            // 01 01 05 09 00 00, which is 0x0000090501010002 on a little-endian machine.
            Avatar = BitConverter.ToInt64(_avatarData.Combine(new byte[2]), 0);

            if (Callback != null)
            {
                Callback(CallbackState);
            }
        }

        /// <summary>
        /// Goes through the static Instance and casts its parent to ThemeWindow, so it works only
        /// after Show has set Instance.
        /// </summary>
        private static void Close()
        {
            ((ThemeWindow) Instance.Parent).CloseWindow(Instance);
        }
        #endregion

        /// <summary>
        /// Blocks until the dialog closes. The callback runs on OK (Apply), with the new Avatar.
        /// </summary>
        public static void Show(Action<object> callback, object callbackState, long avatar)
        {
            // Instance is assigned inside the initializer, so it points to the new dialog before
            // ShowWindow runs.
            ThemeWindow c = new ThemeWindow
            {
                // 分层窗口中不显示图形控件（子窗口）
                AllowsTransparency = false,
                Content = (Instance = new ChamberPersonalProfile
                { Callback = callback, CallbackState = callbackState, Avatar = avatar })
            };
            c.ShowWindow(c.Content as IWindowContent);

            ((ChamberPersonalProfile) c.Content).ChangeSex(((Torridex.Client.Avatar) avatar).IsMale);
            c.ShowDialog();
        }

        #region IWindowContentManager Members
        public void LoadContent()
        {

            // The device exists once the control's window does (its LoadContent). Any failure
            // during device or character setup is only logged, which leaves later fields null.
            GraphicsDeviceControl.Render += Render;
            // This handler runs when the control raises LoadContent; everything it sets is null
            // until then.
            GraphicsDeviceControl.LoadContent += (sender, e) =>
            {
            GraphicsDeviceService gds = GraphicsDeviceControl.GraphicsService;

            try
            {
                _gd = gds.GraphicsDevice;
                _cm = gds.ContentManager;
                _canvas = new SpriteBatch(_gd);

                _charactar = new Charactar(_gd, 150, 130, 1.5f, true, false,
                     Avatar);

                _skeletalAnimationManager = new Torridex.SkeletalAnimation.SkeletalAnimationManager(_gd, _cm);
                // The avatar textures are loaded into the shared content manager before the
                // character loads the incoming avatar.
                Charactar.LoadAvatarTextures(_cm);
                _charactar.AnimationManager = _skeletalAnimationManager;
                _charactar.Load(Avatar);
                // The perspective volume is 500 by 500 units at the near plane, with near and far
                // planes at 10 and 100000. The camera sits at (-100, 0, 100), looks at the origin
                // and has Y as up.
                _projection = Matrix.CreatePerspective(500, 500, 10f, 100000f);
                _view = Matrix.CreateLookAt(new Vector3(-100, 0, 100), Vector3.Zero, Vector3.Up);

                _charactar.ViewFromWorld = _view;
                _charactar.ProjectionFromView = _projection;

                // Subscribed here and again in ActivatedHandle, which takes it off first, so the
                // handler is attached once.
                System.Windows.Media.CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);
            }
            catch (Exception er)
            {
                LogFile.WriteLine(er.Message + er.StackTrace);
            }
            // The background and lists need the device, so this runs once it is made.
            ChamberPersonalProfile_Loaded(this, null);
            };
        }

        /// <summary>
        /// Detaches the frame hook first so that no frame tries to render after the graphics
        /// service is released.
        /// </summary>
        public void UnloadContent()
        {
            System.Windows.Media.CompositionTarget.Rendering -= new EventHandler(CompositionTarget_Rendering);
            GraphicsDeviceControl.ReleaseGraphicsService(true);
        }
        #endregion
    }
}
