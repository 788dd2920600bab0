namespace Torridex.Client {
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
        private ChamberRendererState _rendererState;

        private List<Onliner> _onlinerList;
        private SkeletalAnimationManager _skeletalAnimationManager;
        private MappedTextManager _mappedTextManager;
        private ChatBubbleManager _chatBubbleManager;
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
        private Vector3 _lastActorPosition;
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

        public void LeaveScene() { }

        public void ReloadColor(int? color) { }

        /// <summary>
        /// The scene and color are nullable, so either can be left unset when entering a scene.
        /// </summary>
        public void EnterScene(int? scene, int? color, Vector3 position) {
        }

        private void SceneLoadHandle(object state) {
        }

        private void LoadCompletedHandle() {
        }

        private void LoadSceneUpdateDescription(SUD sud) {
        }

        private void LoadSceneModelData(HashSet<SceneModelData> sceneModelDataSet) {
        }

        private void ProgressPerformStep() {
        }
        private void ProgressEnd() {
        }

        private void ProgressBegin(int count) {
        }

        private void LoadSceneData(string sceneName) {
        }

        public void Initialize() {
        }

        public void Render() {
        }

        private void SetDefaultRenderState() {
        }

        private void RenderCharacters() {
        }

        private bool IsMouseOver() =>
            true;

        public void Update(GameTime gameTime) {
        }

        private void PickDetection() {
        }

        /// <summary>
        /// The hit distance is passed by reference, so this pass sees the value left by the pass
        /// before it and can hand its own on to the next. A null value means no distance has been
        /// recorded yet.
        /// </summary>
        private void SpecialEntityPickDetection(Ray ray, ref float? spacing) {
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
        }

        public static Vector3 GetPlaneHorizontalDirection(Vector3 direction) =>
            Vector3.Zero;

        private void CameraMoveHandle(GameTime gameTime) {
        }

        // Handle Chatting and Actor Performance
        internal void LoadOnliner(ObservableCollection<ChamberUserView> chamberUserList) {
        }

        internal void ShowOnliner(int userId) {
        }

        internal void HideOnliner(int userId) {
        }

        internal void UnloadOnliner(int userId) {
        }

        private Onliner GetOnliner(int userId) =>
            null;

        internal Onliner LoadOnliner(ChamberUserView user) =>
            null;

        internal bool PlayActorBehavior(CharactarBehavior cb, int chamberId) =>
            true;

        /// <summary>
        /// The direction is nullable, so a behavior can be played without one. The overload above
        /// takes no direction at all.
        /// </summary>
        internal bool PlayActorBehavior(CharactarBehavior cb, int chamberId, Float3? direction) =>
            true;

        internal void SendActorBehaviorHandle(int chamberId) {
        }

        private void SetLastActorBehavior(CharactarBehavior behavior, Vector3 position) {
        }

        private static Vector3 GetRandomRotation() =>
            Vector3.Zero;

        internal void Append(int userId, List<string> message) {
        }

        /// <summary>
        /// The position is always required, while the direction may be null.
        /// </summary>
        internal void SetOnlinerMovement(int userId, CharactarBehavior behavior,
                                                     Float3 position,
                                                     Float3? direction) {
        }

        /// <summary>
        /// The avatar is nullable, so a profile can be set without one.
        /// </summary>
        internal void SetOnlinerProfile(Contact contact, long? avatar) {
        }

        internal void UpdateAvatar(int userId, long avatar) {
        }

        internal void ShareGalleryEmbeddedMediaHandle(int number) {
        }

        internal void DeleteGalleryPicture(int number) {
        }

        internal void SetGalleryPictures(List<SpecialGallery> specialGalleries) {
        }

        internal void UpdateSceneElements(GallerySceneAsset gsa) {
        }

        private void AddPictureFrame(GallerySceneAsset gsa) {
        }

        private static Stream GetTextureStream(GallerySceneAsset gsa) =>
            null;

        internal void DeactivatedHandle() {
        }
    }

}
