/*
 * Drives one chamber's 3D view inside a hosted graphics control. Initialize creates the
 * device-bound objects and the scene, then connects the control's update, render, resize and mouse
 * events to this class, so it must run before any scene, onliner or gallery call. EnterScene
 * leaves the old scene and loads the new one from its scene database by queuing one
 * background-priority dispatcher job per owner and cell, each guarded by a load version that
 * LeaveScene bumps to cancel pending work. Update moves the camera and local actor and reports
 * run/stand changes or moves beyond 0.5 units to the network, while Render draws the scene,
 * characters, special entities, names and chat bubbles. The rest keeps the onliner list in step
 * with user lists and incoming messages, and places gallery picture frames from layout data once
 * the scene is Loaded.
 */
namespace Torridex.Client {
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.IO;
    using System.Collections.ObjectModel;
    using Torridex.Zdh;
    using Torridex.Service.Data;
    using Torridex.Renderer;
    using Torridex.SkeletalAnimation;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework;

    using SUD = Torridex.Renderer.SceneUpdateDescription;
    using L = Torridex.Service.LogFile;

    /// <summary>
    /// Holds the graphics objects, scene data, onliners, selection and last actor movement for one
    /// chamber view.
    /// </summary>
    public class ChamberRenderer {
        // Render
        private SpriteBatch _canvas;
        private GraphicsDevice _gd;
        private ContentManager _cm;
        private EffectManager _em;
        private SceneData _sceneData;
        private GraphicsDeviceControl _gdc;
        private Task _loadTask;
        private ChamberContent _ui;
        /// <summary>
        /// Becomes Initialized in Initialize, Loading when EnterScene starts a scene, Loaded when
        /// completion runs, and None in LeaveScene; gallery placement and picking both check for
        /// Loaded.
        /// </summary>
        private ChamberRendererState _rendererState;

        /// <summary>
        /// Every user shown in the chamber, looked up by Id with a linear scan; the local user's
        /// onliner is also wrapped by _actor.
        /// </summary>
        private List<Onliner> _onlinerList;
        private SkeletalAnimationManager _skeletalAnimationManager;
        private MappedTextManager _mappedTextManager;
        private ChatBubbleManager _chatBubbleManager;
        /// <summary>
        /// Set only when the onliner of the logged-in account is loaded, and cleared when that
        /// onliner is unloaded.
        /// </summary>
        private Actor _actor;
        private List<Entity> _selectableEntityList;
        private Onliner _selectedOnliner;
        private Entity _selectedEntity;

        private bool _canPick;
        /// <summary>
        /// This field is paired with the position below, and SetLastActorBehavior takes both in one
        /// call.
        /// </summary>
        private CharactarBehavior _lastActorBehavior;
        /// <summary>
        /// Update measures the actor's distance from this stored position, so small moves
        /// accumulate until they pass 0.5 and trigger a send.
        /// </summary>
        private Vector3 _lastActorPosition;
        /// <summary>
        /// Set on every mouse move over the control and cleared on mouse leave; picking runs only
        /// while it is true.
        /// </summary>
        private bool _lastMouseOver;

        public ContentManager ContentManager {
            get => _cm;
            set { _cm = value; }
        }

        public MappedTextManager MappedTextManager => _mappedTextManager;
        public SpriteBatch Canvas => _canvas;
        public ChamberContent UI => _ui;
        public GraphicsDeviceService Gds => _gdc.GraphicsService;
        public List<Onliner> OnlinerList => _onlinerList;
        public bool CanPick {
            get => _canPick;
            set { _canPick = value; }
        }

        public Onliner SelectedOnliner => _selectedOnliner;
        public Actor Actor => _actor;

        internal ChamberRendererState RendererState {
            get => _rendererState;
            set { _rendererState = value; }
        }

        /// <summary>
        /// 正在渲染的场景。
        /// </summary>
        public ChamberScene Engine { get; set; }

        public GraphicsDevice GraphicsDevice => _gd;

        public Camera CurrentCamera {
            // Null before Initialize has created the scene.
            get => Engine == null ? null : Engine.Camera;
        }

        /// <summary>
        /// The constructor only keeps the control and the content. No device, content manager,
        /// effect manager or scene is created here.
        /// </summary>
        public ChamberRenderer(GraphicsDeviceControl gdc, ChamberContent ui) {
            _gdc = gdc;
            _ui = ui;
        }

        /// <summary>
        /// Stays black until ReloadColor finds a valid channel color.
        /// </summary>
        private Color _backColor = Color.Black;
        /// <summary>
        /// Together with _progressStep this gives the bar percentage; for example, step 3 of 12
        /// reports 25.
        /// </summary>
        private int _progressCount;
        private int _progressStep;
        /// <summary>
        /// Right-button drag distance summed across move events and reset to zero once per Update
        /// by CameraMoveHandle.
        /// </summary>
        private Vector2 _mouseDelta;
        private Vector2 _mousePosition;

        /// <summary>
        /// Bumping the version turns every load job still queued by LoadSceneData into a no-op,
        /// including the one that would mark the scene Loaded.
        /// </summary>
        public void LeaveScene() {
            // 没载入完的场景不再载入，其进度窗口关闭
            _loadVersion++;
            ProgressEnd();
            // Before Initialize there is no scene to unload, so the state is left unchanged.
            if(Engine == null) return;
            Engine.Sem.UnloadAsset();
            Engine.Sem.PictureFrameList.Clear();
            Engine.Emcd.Clear();
            // With the state reset, SetGalleryPictures only stores entries until the next load
            // completes.
            _rendererState = ChamberRendererState.None;
        }

        /// <summary>
        /// 频道的颜色（AppData.ChamberChannelColor 的序号）：背景色为其 Color1。
        /// </summary>
        public void ReloadColor(int? color) {
            // If any piece is missing, the background color and ColourAssortment keep their
            // current values.
            if(color == null || Engine == null || AppData.ChamberChannelColor == null || AppData.ChamberChannelColor.Items == null) return;
            Engine.ColourAssortment = Util.mod(color.Value, AppData.ChamberChannelColor.Items.Length);
            // FromHtml parses the configured color string; its alpha is carried over with the RGB
            // values.
            var c = System.Drawing.ColorTranslator.FromHtml(AppData.ChamberChannelColor.Items[Engine.ColourAssortment].Color1);
            _backColor = new Color(c.R, c.G, c.B, c.A);
        }

        /// <summary>
        /// The scene and color are nullable, so either can be left unset when entering a scene.
        /// </summary>
        public void EnterScene(int? scene, int? color, Vector3 position) {
            // Without a scene value, only the color and actor position change and the current
            // scene keeps running.
            if(scene.HasValue) {
                LeaveScene();
                // Engine exists only after Initialize, so a call that carries a scene must come
                // after it.
                Engine.SceneValue = scene.Value;
                var names = AppData.ChamberSceneName.Items;
                _rendererState = ChamberRendererState.Loading;
                LoadSceneData(names[Util.mod(scene.Value, names.Length)].Value);
            }
            ReloadColor(color);
            // The local actor is placed at once, even while the new scene is still loading.
            if(_actor != null) {
                _actor.Onliner.Position = position;
                _actor.Onliner.UpdateTransform();
            }
        }

        private void SceneLoadHandle(object state) {
            LoadSceneUpdateDescription((SUD)state);
        }

        /// <summary>
        /// Runs either directly when the database has no level for the scene, or as the last queued
        /// job after all cell jobs.
        /// </summary>
        private void LoadCompletedHandle() {
            ProgressEnd();
            // 场景运行起来（GameBase.IsRunning）：在进度窗口关闭之后
            Later(() => Core.GameBase.Instance.GraphicsDevice = _gd);
            _rendererState = ChamberRendererState.Loaded;
            // Entries stored while loading were not placed; a copy is passed because
            // SetGalleryPictures clears this same list before refilling it from its argument.
            if(Engine.CloseListSpecialGallery.Count > 0) SetGalleryPictures(new List<SpecialGallery>(Engine.CloseListSpecialGallery));
        }

        private void LoadSceneUpdateDescription(SUD sud) {
            // Looks up the models of one owner and cell in the current scene; null means nothing
            // to add.
            var models = _sceneData.Get(_sceneName, sud.Emid, sud.Cell);
            if(models != null) LoadSceneModelData(models);
        }

        private void LoadSceneModelData(HashSet<SceneModelData> sceneModelDataSet) {
            foreach(var smd in sceneModelDataSet) {
                try {
                    // A model whose content fails to load is logged and added again with a null
                    // content manager; the step is counted after either path.
                    Engine.AddEntity(smd, _cm);
                }
                catch(Exception e) {
                    L.WriteLine(smd.ModelName + ": " + e.Message);
                    Engine.AddEntity(smd, null);
                }
                ProgressPerformStep();
            }
        }

        private void ProgressPerformStep() {
            // The zero check keeps an empty scene from dividing by zero; with 12 models each step
            // adds about 8.33, and the twelfth reports 100.
            if(_progressCount > 0) ProgressWindow.SetProgress(100.0 * ++_progressStep / _progressCount);
        }
        private void ProgressEnd() {
            // Also called from LeaveScene, whether or not a load window is open.
            ProgressWindow.CloseWindow();
        }

        private void ProgressBegin(int count) {
            _progressCount = count;
            _progressStep = 0;
            // If the lookup returns null, the window is shown with an empty string.
            ProgressWindow.Show(Torridex.Service.StringResources.Instance.Find("Loading") ?? "", MainWindow.Instance);
        }

        /// <summary>
        /// Read by the cell jobs when they run, so it always names the scene from the latest
        /// LoadSceneData call.
        /// </summary>
        private string _sceneName;
        /// <summary>
        /// Each queued job captures the value current when it was queued and runs only if
        /// LeaveScene has not changed it since.
        /// </summary>
        private int _loadVersion;

        /// <summary>
        /// 在界面线程上稍后（后台优先级，先于它排入的进度窗口操作之后）执行。
        /// </summary>
        private void Later(Action action) =>
            _gdc.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, action);

        /// <summary>
        /// 场景文件 AppPath.SceneData\&lt;sceneName&gt;.db 的全部模型放入场景（按拥有者与格子）。
        /// </summary>
        private void LoadSceneData(string sceneName) {
            _sceneName = sceneName;
            // Created once and reused for every later scene.
            _sceneData = _sceneData ?? new SceneData();
            try {
                // A missing or unreadable file is only logged; the level lookup below then decides
                // whether anything loads.
                _sceneData.Load(Path.Combine(AppPath.SceneData, sceneName + ".db"));
            }
            catch(Exception e) {
                L.WriteLine(e.Message);
            }
            SceneLevelData level;
            // With no level of this name, completion runs at once, so the state becomes Loaded
            // with nothing added.
            if(!_sceneData.Content.TryGetValue(sceneName, out level)) {
                LoadCompletedHandle();
                return;
            }
            int count = 0;
            // Counts models across all owners and cells so each added model is one step; for
            // example, cells of 3, 4 and 5 models give 12.
            foreach(var owner in level.Content.Values) foreach(var cell in owner.Content.Values) count += cell.Count;
            ProgressBegin(count);
            // 各格子依次在界面线程的后台优先级上载入：其间进度窗口显示、更新
            int version = _loadVersion;
            foreach(var owner in level.Content) {
                foreach(var cell in owner.Value.Content.Keys) {
                    // A new description per cell, so each closure keeps the owner and cell it was
                    // queued for.
                    var sud = new SUD { Type = SceneUpdateType.Load, Emid = owner.Key, Cell = cell };
                    Later(() => { if(version == _loadVersion) SceneLoadHandle(sud); });
                }
            }
            // Queued last at the same priority, so the dispatcher runs it after every cell job of
            // this load.
            Later(() => { if(version == _loadVersion) LoadCompletedHandle(); });
        }

        /// <summary>
        /// Needs the control's graphics service to have a device already; each call adds another
        /// set of event handlers to the control.
        /// </summary>
        public void Initialize() {
            _gd = _gdc.GraphicsService.GraphicsDevice;
            _cm = _gdc.GraphicsService.ContentManager;
            _canvas = new SpriteBatch(_gd);
            _em = new EffectManager();
            _onlinerList = new List<Onliner>();
            _selectableEntityList = new List<Entity>();
            _mappedTextManager = new MappedTextManager(_gd, new System.Drawing.Font("微软雅黑", 12f));
            _chatBubbleManager = new ChatBubbleManager(_gd);
            try {
                // If the bubble texture cannot be loaded, a 1x1 white texture is added instead, so
                // the list still gets one background.
                _chatBubbleManager.BubbleBackgroundList.Add(_cm.Load<Texture2D>("Bubble/Background"));
            }
            catch(Exception e) {
                L.WriteLine(e.Message);
                var blank = new Texture2D(_gd, 1, 1);
                blank.SetData(new[] { Color.White });
                _chatBubbleManager.BubbleBackgroundList.Add(blank);
            }
            _skeletalAnimationManager = new SkeletalAnimationManager(_gd, _cm);
            Charactar.LoadAvatarTextures(_cm);
            // Scene size starts at the back buffer size and then follows the control through
            // SizeChanged.
            Engine = new ChamberScene(this) { Width = _gd.PresentationParameters.BackBufferWidth, Height = _gd.PresentationParameters.BackBufferHeight };
            _rendererState = ChamberRendererState.Initialized;

            _gdc.Update += (sender, e) => Update(e.GameTime);
            _gdc.Render += (sender, e) => Render();
            _gdc.SizeChanged += (sender, e) => {
                // Clamped to at least 1, so a collapsed control never gives the scene a zero width
                // or height.
                Engine.Width = Math.Max(1, (int)e.NewSize.Width);
                Engine.Height = Math.Max(1, (int)e.NewSize.Height);
            };
            _gdc.HwndMouseMove += (sender, e) => {
                var position = new Vector2((float)e.Position.X, (float)e.Position.Y);
                // The delta is measured from the last move event of any kind, so a drag starts
                // from the position seen before the button went down.
                if(e.RightButton == System.Windows.Input.MouseButtonState.Pressed) _mouseDelta += position - _mousePosition;
                _mousePosition = position;
                _lastMouseOver = true;
                SetActorMouse(e);
            };
            // 按下鼠标：相框的弹出计时停止（Sem.Renderer_MouseDown）
            _gdc.HwndLButtonDown += (sender, e) => { SetActorMouse(e); if(Engine != null) { Engine.Camera.ClickMousePosition = _mousePosition; Engine.Sem.Renderer_MouseDown(sender, null); } };
            _gdc.HwndLButtonUp += (sender, e) => SetActorMouse(e);
            _gdc.HwndMouseLeave += (sender, e) => { _lastMouseOver = false; SetActorMouse(e); };
            // Capture keeps move events, and so the drag delta, arriving while the cursor is
            // outside the control; the capture is released on right-button up.
            _gdc.HwndRButtonDown += (sender, e) => _gdc.CaptureMouse();
            _gdc.HwndRButtonUp += (sender, e) => _gdc.ReleaseMouseCapture();
        }

        /// <summary>
        /// XNA 的 Mouse.GetState() 在 WPF 窗口中读不到鼠标：角色的鼠标状态来自控件的鼠标事件。
        /// </summary>
        private void SetActorMouse(HwndMouseEventArgs e) {
            // Only the local actor reads mouse state; the wheel is 0 and every button except the
            // left is reported released.
            if(_actor == null) return;
            var left = e.LeftButton == System.Windows.Input.MouseButtonState.Pressed ? Microsoft.Xna.Framework.Input.ButtonState.Pressed : Microsoft.Xna.Framework.Input.ButtonState.Released;
            var released = Microsoft.Xna.Framework.Input.ButtonState.Released;
            _actor.MouseState = new Microsoft.Xna.Framework.Input.MouseState((int)e.Position.X, (int)e.Position.Y, 0, left, released, released, released, released);
        }

        public void Render() {
            if(Engine == null) return;
            _gd.Clear(_backColor);
            SetDefaultRenderState();
            // A default GameTime is passed, so scene rendering sees zero total and elapsed time.
            Engine.Render(new GameTime());
            Engine.DrawEntities();
            RenderCharacters();
            Engine.Sem.Render();
            _canvas.Begin();
            // Names are drawn in one sprite batch after all 3D passes so they sit on top; chat
            // bubbles follow outside this batch.
            foreach(var onliner in _onlinerList) onliner.RenderName(_canvas);
            _canvas.End();
            foreach(var onliner in _onlinerList) onliner.RenderChatBubble(_canvas);
        }

        private void SetDefaultRenderState() {
            // Reset every frame because sprite batch drawing in the previous frame leaves its own
            // blend, depth and rasterizer states on the device.
            _gd.BlendState = BlendState.Opaque;
            _gd.DepthStencilState = DepthStencilState.Default;
            _gd.RasterizerState = RasterizerState.CullCounterClockwise;
        }

        private void RenderCharacters() {
            foreach(var onliner in _onlinerList) onliner.Draw(Engine.Camera.View, Engine.Camera.Projection);
        }

        private bool IsMouseOver() =>
            _lastMouseOver;

        public void Update(GameTime gameTime) {
            if(Engine == null || gameTime == null) return;
            CameraMoveHandle(gameTime);
            if(_actor != null) {
                var last = _actor.Onliner.Position;
                _actor.InputHandle(gameTime, Engine.Camera);
                // Reduced to run or stand, so a behavior started through PlayActorBehavior is
                // never re-sent from here.
                var lastBehavior = _actor.IsRun() ? CharactarBehavior.run : CharactarBehavior.stand;
                // 角色的动作时钟每帧只前进一次：在其 Onliner 的 Update 中（UpdateCharacters）
                _actor.Update(new GameTime(gameTime.TotalGameTime, TimeSpan.Zero), Engine.Camera);
                _actor.AdjustCamera(Engine.Camera);
                // 跑、停或位置变了就告诉服务器（选定的动作由 PlayActorBehavior 发出，不被下一帧的站立盖过）
                if((lastBehavior != _lastActorBehavior && (lastBehavior == CharactarBehavior.run || _lastActorBehavior == CharactarBehavior.run)) || (_actor.Onliner.Position - _lastActorPosition).Length() > 0.5f) {
                    SetLastActorBehavior(lastBehavior, _actor.Onliner.Position);
                    // Sends the position just stored rather than reading it again.
                    SendActorBehaviorHandle(ChamberId);
                }
            }
            UpdateCharacters(gameTime);
            Engine.Sem.Update(Engine.Camera);
            if(IsMouseOver()) PickDetection();
        }

        /// <summary>
        /// 场景所属的聊天室（由聊天室窗口设置）。
        /// </summary>
        public int ChamberId { get; set; }

        private void PickDetection() {
            // Picking is skipped only when it is switched off and the scene is not Loaded at the
            // same time; either one alone lets it run.
            if(!_canPick && _rendererState != ChamberRendererState.Loaded) return;
            var ray = Engine.Camera.GetClickRay(_mousePosition.X, _mousePosition.Y);
            // Null means no hit has been recorded yet; each pass may replace it with a nearer one.
            float? spacing = null;
            SpecialEntityPickDetection(ray, ref spacing);
        }

        /// <summary>
        /// The hit distance is passed by reference, so this pass sees the value left by the pass
        /// before it and can hand its own on to the next. A null value means no distance has been
        /// recorded yet.
        /// </summary>
        private void SpecialEntityPickDetection(Ray ray, ref float? spacing) {
            Engine.Sem.PictureFramePickDetection(ray, ref spacing);
        }

        /// <summary>
        /// This pass shares the same by-reference distance with the special-entity and onliner pick
        /// passes.
        /// </summary>
        private void EntityPickDetection(Ray ray, ref float? spacing) {
        }

        /// <summary>
        /// This pass shares the same by-reference distance with the two entity pick passes.
        /// </summary>
        private void OnlineUserPickDetection(Ray ray, ref float? spacing) {
        }

        private void UpdateCharacters(GameTime gameTime) {
            // The local actor's onliner is in this list too, so its animation advances here.
            foreach(var onliner in _onlinerList) onliner.Update(gameTime, Engine.Camera);
        }

        public static Vector3 GetPlaneHorizontalDirection(Vector3 direction) =>
            direction.GetPlaneHorizontalDirection();

        private void CameraMoveHandle(GameTime gameTime) {
            Engine.Camera.MousePosition = _mousePosition;
            Engine.Camera.DeltaMousePosition = _mouseDelta;
            // Reset after handing it to the camera, so each drag movement is applied exactly once.
            _mouseDelta = Vector2.Zero;
            if(_actor != null) Engine.Camera.Target = _actor.Onliner.Position;
        }

        // Handle Chatting and Actor Performance
        internal void LoadOnliner(ObservableCollection<ChamberUserView> chamberUserList) {
            // 已在场景中的用户换了形象（服务器重发的用户列表）：换上
            foreach(var user in chamberUserList) if(LoadOnliner(user).Avatar != (user.Avatar ?? 0)) UpdateAvatar(user.ID, user.Avatar ?? 0);
            // A snapshot is taken because UnloadOnliner removes from the list while this loop
            // runs; users missing from the new list are removed.
            foreach(var onliner in _onlinerList.ToArray()) {
                if(!chamberUserList.Any(u => u.ID == onliner.Id)) UnloadOnliner(onliner.Id);
            }
        }

        internal void ShowOnliner(int userId) {
            var onliner = GetOnliner(userId);
            if(onliner != null) onliner.Visible = true;
        }

        internal void HideOnliner(int userId) {
            var onliner = GetOnliner(userId);
            if(onliner != null) onliner.Visible = false;
        }

        internal void UnloadOnliner(int userId) {
            var onliner = GetOnliner(userId);
            if(onliner == null) return;
            _onlinerList.Remove(onliner);
            if(onliner.MtName != null) onliner.MtName.Dispose();
            // Dropping the actor stops Update from moving and reporting a user who is no longer
            // shown.
            if(_actor != null && _actor.Onliner == onliner) _actor = null;
        }

        private Onliner GetOnliner(int userId) =>
            _onlinerList.FirstOrDefault(o => o.Id == userId);

        internal Onliner LoadOnliner(ChamberUserView user) {
            var onliner = GetOnliner(user.ID);
            // A known user is returned unchanged; position, behavior and name are not refreshed
            // here.
            if(onliner != null) return onliner;
            onliner = new Onliner { Id = user.ID, Room = Engine, AnimationManager = _skeletalAnimationManager };
            onliner.Load(user.Avatar ?? 0);
            // 已在频道中的用户：站在列表给出的位置与朝向，做着列表给出的动作（走、跑的只放到那里）
            var behavior = (CharactarBehavior)user.Behavior;
            onliner.ApplyMovement(behavior == CharactarBehavior.None || behavior.IsMovementBehavior() ? CharactarBehavior.stand : behavior, user.Position, user.Direction);
            // The name becomes a 200 by 30 text texture owned by the onliner; it is disposed on
            // unload or profile change.
            onliner.MtName = _mappedTextManager.CreateMappedText(user.Name ?? "", 200, 30);
            onliner.ChatBubble = new ChatBubble(_chatBubbleManager);
            _onlinerList.Add(onliner);
            // Because known users return early above, each onliner becomes the actor at most once.
            if(user.ID == LoginAccount.Instance.Id) _actor = new Actor(onliner);
            return onliner;
        }

        internal bool PlayActorBehavior(CharactarBehavior cb, int chamberId) =>
            PlayActorBehavior(cb, chamberId, null);

        /// <summary>
        /// The direction is nullable, so a behavior can be played without one. The overload above
        /// takes no direction at all.
        /// </summary>
        internal bool PlayActorBehavior(CharactarBehavior cb, int chamberId, Float3? direction) {
            // Without a local actor nothing is played or sent, and the caller gets false.
            if(_actor == null) return false;
            _actor.Stop();
            _actor.Onliner.PlayBehavior(cb);
            // Recording the played behavior means Update only overrides it when running starts or
            // stops, or the actor moves beyond 0.5.
            SetLastActorBehavior(cb, _actor.Onliner.Position);
            var p = _actor.Onliner.Position;
            Net.Current.SendActorBehavior(chamberId, cb, Float3.Value(p.X, p.Y, p.Z), direction);
            return true;
        }

        internal void SendActorBehaviorHandle(int chamberId) {
            // Uses the stored position but the actor's current direction; with no actor the
            // direction is zero.
            var p = _lastActorPosition;
            var d = _actor == null ? Vector3.Zero : _actor.Onliner.Direction;
            Net.Current.SendActorBehavior(chamberId, _lastActorBehavior, Float3.Value(p.X, p.Y, p.Z), Float3.Value(d.X, d.Y, d.Z));
        }

        private void SetLastActorBehavior(CharactarBehavior behavior, Vector3 position) {
            _lastActorBehavior = behavior;
            _lastActorPosition = position;
        }

        private static Vector3 GetRandomRotation() =>
            Vector3.Zero;

        internal void Append(int userId, List<string> message) {
            var onliner = GetOnliner(userId);
            if(onliner == null || onliner.ChatBubble == null) return;
            // Each string in the message is added to the bubble as its own entry.
            foreach(var text in message) onliner.ChatBubble.Add(text, 0);
        }

        /// <summary>
        /// The position is always required, while the direction may be null.
        /// </summary>
        internal void SetOnlinerMovement(int userId, CharactarBehavior behavior,
                                                     Float3 position,
                                                     Float3? direction) {
            var onliner = GetOnliner(userId);
            // Movement for the local user's own onliner is ignored, since that onliner is driven
            // by local input.
            if(onliner == null || (_actor != null && _actor.Onliner == onliner)) return;
            onliner.ApplyMovement(behavior, position, direction);
        }

        /// <summary>
        /// The avatar is nullable, so a profile can be set without one.
        /// </summary>
        internal void SetOnlinerProfile(Contact contact, long? avatar) {
            var onliner = GetOnliner(contact.ID);
            if(onliner == null) return;
            // The old name texture is disposed before its replacement is created.
            if(onliner.MtName != null) onliner.MtName.Dispose();
            onliner.MtName = _mappedTextManager.CreateMappedText(contact.Name ?? "", 200, 30);
            if(avatar.HasValue) UpdateAvatar(contact.ID, avatar.Value);
        }

        internal void UpdateAvatar(int userId, long avatar) {
            var onliner = GetOnliner(userId);
            if(onliner != null) onliner.Load(avatar);
        }

        internal void ShareGalleryEmbeddedMediaHandle(int number) {
            // Only numbers already in the stored gallery list are refreshed.
            var sg = Engine.CloseListSpecialGallery.FirstOrDefault(g => g.Number == number);
            if(sg != null) UpdateSceneElements(GetGallerySceneAsset(sg));
        }

        internal void DeleteGalleryPicture(int number) {
            Engine.Sem.RemovePictureFrame(number);
            var sg = Engine.CloseListSpecialGallery.FirstOrDefault(g => g.Number == number);
            // A listed entry is marked as having no image and put back as a blank frame at the
            // same layout.
            if(sg != null) {
                sg.HasImage = false;
                AddPictureFrame(GetGallerySceneAsset(sg));
            }
        }

        /// <summary>
        /// 频道的图厅元素：记入场景（SpecialEntityManager 读的列表），每个元素一个相框。
        /// </summary>
        internal void SetGalleryPictures(List<SpecialGallery> specialGalleries) {
            // Entries are always stored; frames are placed now only when Loaded, otherwise
            // LoadCompletedHandle replays the list.
            Engine.CloseListSpecialGallery.Clear();
            Engine.CloseListSpecialGallery.AddRange(specialGalleries);
            if(_rendererState != ChamberRendererState.Loaded) return;
            foreach(var sg in specialGalleries) UpdateSceneElements(GetGallerySceneAsset(sg));
        }

        /// <summary>
        /// 全部相框：锁定、解锁，或清除其图片。
        /// </summary>
        internal void SetGalleryAll(PictureFrameState state) {
            if(state == PictureFrameState.LOCKED) Engine.Sem.LockAll();
            else if(state == PictureFrameState.UNLOCKED) Engine.Sem.UnlockAll();
            else foreach(var number in Engine.Sem.PictureFrameList.Keys.ToList()) DeleteGalleryPicture(number);
        }

        internal void UpdateSceneElements(GallerySceneAsset gsa) {
            // The frame is replaced by removing it and adding it again with the current asset data
            // and texture.
            Engine.Sem.RemovePictureFrame(gsa.ID);
            AddPictureFrame(gsa);
        }

        /// <summary>
        /// 元素在当前场景的相框（AppData.SpecialGalleryData 中场景值相同、序号为元素编号的相框）。
        /// </summary>
        private GallerySceneAsset GetGallerySceneAsset(SpecialGallery sg) {
            sg.GallerySceneId = sg.Number;
            // Object joins scene value and number, so scene 3, number 7 gives "3_7", the name
            // GetTextureStream looks for as a png.
            return new GallerySceneAsset { ID = sg.Number, SpecialGallery = sg, Object = Engine.SceneValue + "_" + sg.Number, OnClickFunc = sg.OnClickFunc, EmbeddedMedia = sg.EmbeddedMedia, Filename = sg.HasImage ? sg.Updated : null };
        }

        private void AddPictureFrame(GallerySceneAsset gsa) {
            var layout = GetPictureFrameLayout(AppData.SpecialGalleryData, Engine.SceneValue, gsa.ID);
            // A number with no layout for the current scene gets no frame at all.
            if(layout == null) return;
            Engine.Sem.AddPictureFrame(gsa, GetTextureStream(gsa));
            PictureFrame pf;
            // Placement stops if the manager stored no frame under this ID.
            if(!Engine.Sem.PictureFrameList.TryGetValue(gsa.ID, out pf)) return;
            pf.Position = layout.Item1;
            pf.Rotation = layout.Item2;
            // The yaw argument takes the Y rotation, pitch the X and roll the Z.
            pf.Transform = Matrix.CreateFromYawPitchRoll(pf.Rotation.Y, pf.Rotation.X, pf.Rotation.Z);
            pf.ApplyTransform();
            pf.CreateText(_mappedTextManager, gsa.SpecialGallery.Title ?? "", gsa.SpecialGallery.Description ?? "");
        }

        /// <summary>
        /// 场景 sceneValue 中序号为 index 的相框的位置与转角（弧度）；没有这个相框时为 null。
        /// </summary>
        internal static Tuple<Vector3, Vector3> GetPictureFrameLayout(XmlData.SpecialGalleryData data, int sceneValue, int index) {
            // Scene values and indexes are stored as strings, so the integers are compared through
            // ToString.
            var scene = data == null || data.Items == null ? null : data.Items.FirstOrDefault(s => s.Value == sceneValue.ToString());
            var frame = scene == null || scene.PictureFrame == null ? null : scene.PictureFrame.FirstOrDefault(f => f.Index == index.ToString());
            if(frame == null) return null;
            var rotation = Torridex.Common.StringExtensions.ToVector3(frame.Rotation);
            // Rotation is stored in degrees and converted here; for example, 90 becomes about
            // 1.5708 radians.
            return Tuple.Create(Torridex.Common.StringExtensions.ToVector3(frame.Position), new Vector3(MathHelper.ToRadians(rotation.X), MathHelper.ToRadians(rotation.Y), MathHelper.ToRadians(rotation.Z)));
        }

        /// <summary>
        /// 相框的图片：元素有图片时为聊天室目录中的图片文件（读入内存，文件不被占着，可以再换图片），否则为空白相框。
        /// </summary>
        internal static Stream GetTextureStream(GallerySceneAsset gsa) {
            if(gsa.SpecialGallery == null || !gsa.SpecialGallery.HasImage) return null;
            var file = Path.Combine(AppPath.Chamber, gsa.Object + ".png");
            // A missing file also yields null, which leaves a blank frame.
            return File.Exists(file) ? new MemoryStream(File.ReadAllBytes(file)) : null;
        }

        internal void DeactivatedHandle() {
            // The special-entity manager hears of deactivation before the actor's mouse state is
            // reset.
            if(Engine != null) { Engine.Sem.DeactivatedHandle(); Engine.Sem.Renderer_Deactivated(this, EventArgs.Empty); }
            if(_actor != null) {
                var released = Microsoft.Xna.Framework.Input.ButtonState.Released;
                // Every button is reported released at 0,0, so a button held when focus left is
                // not seen as still pressed.
                _actor.MouseState = new Microsoft.Xna.Framework.Input.MouseState(0, 0, 0, released, released, released, released, released);
            }
        }
    }

}
