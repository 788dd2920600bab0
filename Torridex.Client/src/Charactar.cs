/*
 * Models a scene character whose world matrix is rebuilt from Scale, Direction and Position, and
 * whose skeletal animation follows an AnimationController clock. In Update, a CharactarMovement
 * steps Position and the controller advances time, possibly restarting or chaining actions.
 * UpdateTransform then rebuilds the matrix, and DAESharackSkinnedModel hands the controller's
 * TotalTime and that matrix to the skeletal animation before the screen point is projected. Draw
 * does nothing until Animation and AnimationManager are assigned. Floor hits from a downward ray
 * are appended to the character's GravitonList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Torridex.Renderer;
using Torridex.SkeletalAnimation;

namespace Torridex.Client
{
    /// <summary>
    /// 场景中的一个角色：位置、朝向、缩放与世界矩阵，动作（由骨骼动画 Animation 播放），移动，
    /// 以及碰撞检测记下的墙面和地面。
    /// </summary>
    public class Charactar
    {
        /// <summary>
        /// 形象的发型与身体贴图（美术资源，由加载者填入；宽度不大于 1 的是占位）。
        /// </summary>
        public static Texture2D[] MaleHairs = new Texture2D[0];
        public static Texture2D[] FemaleHairs = new Texture2D[0];
        public static Texture2D[] MaleBodys = new Texture2D[0];
        public static Texture2D[] FemaleBodys = new Texture2D[0];

        protected GraphicsDevice _gd;

        /// <summary>
        /// 从内容目录 Avatar 读入发型与身体贴图（male_hair_0、male_hair_1 …，直到没有下一个）。
        /// </summary>
        public static void LoadAvatarTextures(Microsoft.Xna.Framework.Content.ContentManager cm)
        {
            MaleHairs = LoadTextures(cm, "male_hair_");
            FemaleHairs = LoadTextures(cm, "female_hair_");
            MaleBodys = LoadTextures(cm, "male_body_");
            FemaleBodys = LoadTextures(cm, "female_body_");
        }

        /// <summary>
        /// Probes for prefix0.xnb, prefix1.xnb and so on in the content root's Avatar folder and
        /// stops at the first gap. For example, if male_hair_0 and male_hair_1 exist but
        /// male_hair_2 does not, two textures are returned, and any later numbers are ignored.
        /// </summary>
        private static Texture2D[] LoadTextures(Microsoft.Xna.Framework.Content.ContentManager cm, string prefix)
        {
            var textures = new List<Texture2D>();
            // textures.Count doubles as the next index, so the existence check and the load always
            // use the same number.
            while (System.IO.File.Exists(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, cm.RootDirectory, "Avatar", prefix + textures.Count + ".xnb")))
                textures.Add(cm.Load<Texture2D>("Avatar/" + prefix + textures.Count));
            return textures.ToArray();
        }

        /// <summary>
        /// 所在场景的视口大小（像素）。
        /// </summary>
        protected System.Drawing.Size _roomSize;

        /// <summary>
        /// 角色在屏幕上的位置（像素），名字和气泡画在这里。
        /// </summary>
        public Vector2 MapPoint;

        /// <summary>
        /// Setting Matrix copies its translation into Position, but setting Position leaves this
        /// field alone until UpdateTransform runs.
        /// </summary>
        private Matrix _matrix = Matrix.Identity;
        private CharactarBehavior _action;
        private readonly AnimationController _animationController;
        private readonly DAESharackSkinnedModel _skinnedModel;
        private readonly List<Metope> _collideMetopes = new List<Metope>();
        private readonly GravitonList _collideGravitons = new GravitonList();

        /// <summary>
        /// Defaults are unit scale, facing +Z (Vector3.Backward) and visible. The controller and
        /// skinned model receive this instance while it is still being constructed.
        /// </summary>
        public Charactar()
        {
            Scale = Vector3.One;
            Direction = Vector3.Backward;
            Visible = true;
            _animationController = new AnimationController(this);
            _skinnedModel = new DAESharackSkinnedModel(this);
        }

        /// <summary>
        /// 在屏幕点 (x, y)、缩放 scale 处的角色。
        /// </summary>
        public Charactar(GraphicsDevice graphicsDevice, int x, int y, float scale, bool isMale, bool paused, long avatar)
            : this()
        {
            _gd = graphicsDevice;
            MapPoint = new Vector2(x, y);
            Scale = new Vector3(scale);
            IsMale = isMale;
            Paused = paused;
            Avatar = avatar;
            // The first matrix is built with Position still at the origin; the given x and y go
            // only into MapPoint.
            UpdateTransform();
        }

        /// <summary>
        /// 形象编号。
        /// </summary>
        public long Avatar { get; set; }

        public bool IsMale { get; set; }

        /// <summary>
        /// 暂停时不走动、不转向，动画不前进。
        /// </summary>
        public bool Paused { get; set; }

        public bool Visible { get; set; }

        public Vector3 Position { get; set; }

        public Vector3 Direction { get; set; }

        public Vector3 Scale { get; set; }

        /// <summary>
        /// 所在的场景。
        /// </summary>
        public SceneManager Room { get; set; }

        public Matrix ViewFromWorld { get; set; }

        public Matrix ProjectionFromView { get; set; }

        /// <summary>
        /// 播放动作的骨骼动画，及其管理器（由加载者设置）。
        /// </summary>
        public Torridex.SkeletalAnimation.SkeletalAnimation Animation { get; set; }

        public SkeletalAnimationManager AnimationManager { get; set; }

        /// <summary>
        /// 当前的行为；改变时播放同名的动作。
        /// </summary>
        public CharactarBehavior Action
        {
            get { return _action; }
            set
            {
                // Skips only when both the behavior and the controller's running name already
                // match. Setting the same value after another clip was started through
                // PlayAnimation therefore restarts it.
                if (_action == value && _animationController.Name == value.ToString()) return;
                _action = value;
                PlayAnimation(value.ToString());
            }
        }

        public AnimationController CurrentAnimationController { get { return _animationController; } }

        public DAESharackSkinnedModel DAESharackSkinnedModel { get { return _skinnedModel; } }

        /// <summary>
        /// 世界矩阵；设置它也设置 Position。
        /// </summary>
        public Matrix Matrix
        {
            get { return _matrix; }
            set
            {
                _matrix = value;
                Position = value.Translation;
            }
        }

        public CharactarMovement CurrentMovement { get; set; }

        /// <summary>
        /// 本次移动碰到的墙面。
        /// </summary>
        public List<Metope> CollideMetopes { get { return _collideMetopes; } }

        /// <summary>
        /// 向下的射线碰到的地面。
        /// </summary>
        public GravitonList CollideGravitons { get { return _collideGravitons; } }

        public void PlayAnimation(string name)
        {
            _animationController.Start(name);
            if (Animation != null)
                Animation.Play(name, ActionRunMode.OnceReset, 0, 1f);
        }

        /// <summary>
        /// 这个动作的播放状态；没有在播放的动作，其时间为 0。
        /// </summary>
        public AnimationController GetAnimationByName(string name)
        {
            // Any name other than the current one gets a fresh, unstored controller whose
            // CurrentTime is 0, so callers can read a time without a null check.
            return _animationController.Name == name ? _animationController : new AnimationController(this);
        }

        /// <summary>
        /// 以 speed（每次更新的距离）走向 destination；face 为 true 时转向目的地。
        /// </summary>
        public void MoveTo(Vector3 destination, float speed, bool face)
        {
            // The new movement replaces any previous one and starts with Walking false, so nothing
            // moves until WalkingToDestination is called on it.
            CurrentMovement = new CharactarMovement(this, destination, speed);
            var direction = destination - Position;
            // Y is dropped so facing only turns about the vertical axis. A destination straight
            // above, straight below or at the current spot leaves Direction unchanged.
            direction.Y = 0;
            if (face && direction != Vector3.Zero)
                Direction = Vector3.Normalize(direction);
        }

        /// <summary>
        /// 当前移动的速度；没有移动时为 0。
        /// </summary>
        public float GetMovementSpeed()
        {
            return CurrentMovement == null ? 0 : CurrentMovement.Speed;
        }

        public Matrix GetTransform()
        {
            return _matrix;
        }

        /// <summary>
        /// 由 Scale、Direction（绕 Y 轴）与 Position 重建世界矩阵。
        /// </summary>
        public void UpdateTransform()
        {
            // Scale, then yaw, then translation. The yaw is Atan2(X, Z), so Direction (0,0,1)
            // gives 0 and (1,0,0) gives π/2, which turns a model facing +Z toward Direction.
            _matrix = Matrix.CreateScale(Scale) * Matrix.CreateRotationY((float)Math.Atan2(Direction.X, Direction.Z)) * Matrix.CreateTranslation(Position);
        }

        /// <summary>
        /// 去掉正在播放的动作，骨骼回到默认姿势。
        /// </summary>
        public void UseDefaultSkeleton()
        {
            if (Animation != null)
                Animation.RemoveAction(0);
        }

        /// <summary>
        /// 走一步、动画前进，并算出在屏幕上的位置。
        /// </summary>
        public virtual void Update(GameTime gameTime, Camera camera)
        {
            // Elapsed time feeds only the animation clock; movement advances a fixed Speed per
            // call whatever the frame time.
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // While paused, neither movement nor the clock advances. The matrix and skin are still
            // rebuilt afterwards from this frame's Position, so outside changes to Position or
            // Direction still show.
            if (!Paused)
            {
                if (CurrentMovement != null)
                    CurrentMovement.Update();
                _animationController.Advance(elapsed, Matrix.Identity);
            }
            UpdateTransform();
            // 骨骼按控制器的时钟（与 Actor.Update 的 SetSkinTransforms 同一个时钟）
            _skinnedModel.SetSkinTransforms();

            // Without a camera or a positive-size room, MapPoint keeps its previous value.
            if (camera != null && Room != null && Room.Width > 0 && Room.Height > 0)
            {
                _roomSize = new System.Drawing.Size(Room.Width, Room.Height);
                // Projects the world Position onto a viewport the size of the room, so X and Y are
                // pixels from the room's top-left.
                var point = new Viewport(0, 0, Room.Width, Room.Height).Project(Position, camera.Projection, camera.View, Matrix.Identity);
                MapPoint = new Vector2(point.X, point.Y);
            }
        }

        public void Draw(Matrix view, Matrix projection)
        {
            // Nothing is drawn while Visible is false or before the loader assigns both Animation
            // and AnimationManager.
            if (!Visible || Animation == null || AnimationManager == null)
                return;
            AnimationManager.Update(Position, view, projection);
            Animation.Render();
        }
    }

    public enum AnimationMode
    {
        Paused,
        Running
    }

    /// <summary>
    /// 角色当前动作的播放：动作名、已播放的时间、播完后的处理。
    /// </summary>
    public class AnimationController
    {
        private readonly Charactar _owner;

        public AnimationController(Charactar owner)
        {
            _owner = owner;
            AnimationMode = AnimationMode.Running;
        }

        public string Name { get; private set; }

        /// <summary>
        /// 当前动作已播放的秒数。
        /// </summary>
        public float CurrentTime { get; private set; }

        /// <summary>
        /// 开始以来的总秒数（骨骼动画的时钟）。
        /// </summary>
        public float TotalTime { get; private set; }

        public AnimationMode AnimationMode { get; set; }

        /// <summary>
        /// 播完后从头再播。
        /// </summary>
        public bool ReplayOnEnd { get; private set; }

        /// <summary>
        /// 播完后接着播的动作（为 null 时停在最后）。
        /// </summary>
        public string ReplayOnCompletion { get; set; }

        public void SetReplayOnEnd(bool value)
        {
            ReplayOnEnd = value;
        }

        /// <summary>
        /// Reached through Charactar.PlayAnimation so the controller and the skeletal animation
        /// switch together. TotalTime is not reset, so the skin clock stays continuous across
        /// actions.
        /// </summary>
        internal void Start(string name)
        {
            Name = name;
            CurrentTime = 0;
        }

        public void StartClip(AnimationClip clip)
        {
            _owner.PlayAnimation(clip.Name);
        }

        /// <summary>
        /// 前进 elapsed 秒；暂停时不动。动作播完（按骨骼动画给出的时长）时重播或接着播 ReplayOnCompletion。
        /// </summary>
        public void Advance(float elapsed, Matrix rootTransform)
        {
            // This mode freezes both clocks. It is separate from Charactar.Paused, which skips
            // calling Advance altogether.
            if (AnimationMode == AnimationMode.Paused)
                return;
            CurrentTime += elapsed;
            TotalTime += elapsed;
            if (_owner.Animation == null || Name == null)
                return;
            // The duration is divided by 1000, so 1500 becomes 1.5 and the action ends once
            // CurrentTime reaches 1.5 seconds; a duration of zero or less never ends the action.
            float duration = _owner.Animation.GetActionDurationTime(Name) / 1000f;
            if (duration <= 0 || CurrentTime < duration)
                return;
            // ReplayOnEnd takes precedence over ReplayOnCompletion. With neither set, CurrentTime
            // keeps growing past the end and nothing restarts.
            if (ReplayOnEnd)
                _owner.PlayAnimation(Name);
            else if (ReplayOnCompletion != null)
                _owner.PlayAnimation(ReplayOnCompletion);
        }
    }

    /// <summary>
    /// 一个动作：名字就是 CharactarBehavior 的名字。
    /// </summary>
    public class AnimationClip
    {
        public AnimationClip(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class AnimationClipCollection
    {
        /// <summary>
        /// 按 CharactarBehavior 的值编号的动作。
        /// </summary>
        public Dictionary<int, AnimationClip> Clips = new Dictionary<int, AnimationClip>();
    }

    /// <summary>
    /// 角色的蒙皮模型：动作列表、光照与骨骼变换（交给骨骼动画）。
    /// </summary>
    public class DAESharackSkinnedModel
    {
        private readonly Charactar _owner;

        public DAESharackSkinnedModel(Charactar owner)
        {
            _owner = owner;
            Animations = new AnimationClipCollection();
            // One clip per CharactarBehavior value, keyed by its number and named by the enum
            // name. Clips[(int)b].Name therefore equals b.ToString(), the same string Action
            // passes to PlayAnimation.
            foreach (CharactarBehavior behavior in Enum.GetValues(typeof(CharactarBehavior)))
                Animations.Clips[(int)behavior] = new AnimationClip(behavior.ToString());
        }

        public AnimationClipCollection Animations { get; private set; }

        public void SetDiffuseLight()
        {
            if (_owner.Animation != null)
                _owner.Animation.SetDefaultLighting();
        }

        /// <summary>
        /// 按控制器的时钟与角色的世界矩阵算出骨骼。
        /// </summary>
        public void SetSkinTransforms()
        {
            if (_owner.Animation == null)
                return;
            // Uses TotalTime rather than CurrentTime, so switching actions never rewinds the clock
            // given to the skeletal animation. Elapsed time is passed as zero, and owner.Matrix
            // must already be rebuilt for this frame, as Charactar.Update does.
            var time = TimeSpan.FromSeconds(_owner.CurrentAnimationController.TotalTime);
            _owner.Animation.Update(new GameTime(time, TimeSpan.Zero), _owner.Matrix);
        }
    }

    /// <summary>
    /// 走向目的地：每次更新前进 Speed。
    /// </summary>
    public class CharactarMovement
    {
        private readonly Charactar _charactar;

        public CharactarMovement(Charactar charactar, Vector3 destination, float speed)
        {
            _charactar = charactar;
            Destination = destination;
            Speed = speed;
            LastPosition = charactar.Position;
        }

        public Vector3 Destination { get; private set; }

        public float Speed { get; private set; }

        /// <summary>
        /// 上一步之前的位置。
        /// </summary>
        public Vector3 LastPosition { get; private set; }

        public bool Walking { get; private set; }

        public void WalkingToDestination()
        {
            Walking = true;
        }

        internal void Update()
        {
            // Recorded before the Walking check, so LastPosition tracks the position even when the
            // character is not walking.
            LastPosition = _charactar.Position;
            if (!Walking)
                return;
            var rest = Destination - _charactar.Position;
            // Snaps to the destination when within one step, so it never overshoots. With Speed 2,
            // a remaining distance of 1.5 lands exactly and stops, while 5 moves 2 along the
            // normalized direction, including Y.
            if (rest.Length() <= Speed)
            {
                _charactar.Position = Destination;
                Walking = false;
            }
            else
            {
                _charactar.Position += Vector3.Normalize(rest) * Speed;
            }
        }
    }

    /// <summary>
    /// 碰到的墙面：实体、其三角形（物体空间）与检测用的射线。
    /// </summary>
    public class Metope : Tuple<Entity, Triangle, Ray>
    {
        public Metope(Entity entity, Triangle triangle, Ray ray)
            : base(entity, triangle, ray)
        {
        }
    }

    /// <summary>
    /// 向下的射线碰到的地面（实体、三角形、射线）。
    /// </summary>
    public class GravitonList : IEnumerable<Tuple<Entity, Triangle, Ray>>
    {
        public LinkedList<Tuple<Entity, Triangle, Ray>> LinkedList = new LinkedList<Tuple<Entity, Triangle, Ray>>();

        public IEnumerator<Tuple<Entity, Triangle, Ray>> GetEnumerator()
        {
            return LinkedList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class EntityGravityExtensionMethods
    {
        /// <summary>
        /// 记下向下的射线碰到的这个实体的三角形（物体空间）。
        /// </summary>
        public static void GravitonDetector(this Entity entity, Charactar charactar, ref Ray gravity, LinkedList<Tuple<Entity, Triangle, Ray>> collideGravitons)
        {
            // Each object-space triangle is combined with the entity's transform before the ray
            // test, while the recorded tuple keeps the untransformed triangle.
            var toWorld = entity.GetTransform();
            foreach (var triangle in entity.ReducedModelData.TriangleList)
            {
                // Every hit triangle is appended, so one entity can add several entries; this
                // method never clears the list.
                if ((toWorld * triangle).Intersects(gravity).HasValue)
                    collideGravitons.AddLast(Tuple.Create(entity, triangle, gravity));
            }
        }
    }
}
