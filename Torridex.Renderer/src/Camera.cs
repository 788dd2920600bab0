/*
 * Drives an orbiting or first-person camera around a target point from per-frame mouse and scroll
 * deltas, and produces the view, projection, inverse transform and frustum used for rendering.
 * Update is the per-frame entry: it rebuilds the projection from the owning scene's size and
 * planes, lets the mode step place the eye along the rotated view axis, and marks State as Changed
 * when the eye or target moved. In third-person mode with collision detection on, a changed camera
 * is pulled in to the obstacle point before View is rebuilt.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Torridex.Renderer
{
    public class Camera
    {
        private SceneManager _owner;
        private Vector3 _lastTarget;
        private Vector3 _lastPosition;
        private Vector3 _rotation;
        private Matrix _rotationTransform;
        private float _lastFocalLength;

        /// <summary>
        /// ThirdPersonUpdate reads this to choose between _focalLength and _lastFocalLength as the
        /// orbit distance.
        /// </summary>
        private CollisionDetectionState _collisionState = CollisionDetectionState.None;
        /// <summary>
        /// CommonUpdate applies this on every Update and nothing in this class resets it, so a
        /// value left set keeps zooming each frame; the same holds for _deltaMousePosition and
        /// rotation.
        /// </summary>
        private int _deltaMouseScrollWheel = 0;
        private Vector2 _deltaMousePosition = Vector2.Zero;
        private Vector2 _clickMousePosition = Vector2.Zero;
        private Vector2 _mousePosition = Vector2.Zero;
        //	最大俯仰角度
        private float _maxPitch = 1.4707963f;
        private float _focalLength = 8.0f;
        private float _maxFocalLength = 32.0f;
        private float _minFocalLength = 0.4f;
        private float _heightBias = 0.1f;
        private float _zoomFactor = 1024f;
        private bool _focalLengthChanged = false;
        /// <summary>
        /// When set, replaces Position as the eye point for View, and limits scroll zoom to moving
        /// closer.
        /// </summary>
        private Vector3? _obstaclePosition = null;
        /// <summary>
        /// A miss, or a hit farther than FocalLength, clears the obstacle point; a nearer hit puts
        /// the eye spacing units from Target along the same rotated -Z axis ThirdPersonUpdate uses.
        /// With FocalLength 8 and spacing 3, the view is built from 3 units out instead of 8.
        /// </summary>
        public void ObstacleHandle(float? spacing, Entity obstacle)
        {
            if (spacing.HasValue)
            {
                if (spacing.Value > FocalLength)
                {
                    //	在零件范围内用户可以拖动视角
                    //	但是摄像机到目标点的距离不会超过_focalLength
                    _obstaclePosition = null;
                }
                else
                {
                    _obstaclePosition = Target + Vector3.Transform(new Vector3(0.0f, 0.0f, -spacing.Value), _rotationTransform);
                }
            }
            else
            {
                _obstaclePosition = null;
            }
        }

        public int DeltaMouseScrollWheel { get { return _deltaMouseScrollWheel; } set { _deltaMouseScrollWheel = value; } }
        public Vector2 DeltaMousePosition { get { return _deltaMousePosition; } set { _deltaMousePosition = value; } }
        public Vector2 ClickMousePosition { get { return _clickMousePosition; } set { _clickMousePosition = value; } }
        public Vector2 MousePosition { get { return _mousePosition; } set { _mousePosition = value; } }
        public float MaxPitch { get { return _maxPitch; } set { _maxPitch = value; } }

        /// <summary>
        /// Going through the Rotation setter makes _rotationTransform and Direction valid before
        /// the first Update.
        /// </summary>
        public Camera(SceneManager owner)
        {
            _owner = owner;
            Rotation = Vector3.Zero;
        }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Matrix InvertTransform { get; private set; }
        public Vector3 Target { get; set; }
        public CameraMode Mode { get; set; }
        public Vector3 Direction { get; private set; }
        public Vector3 Position { get; set; }
        public float FocalLength
        {
            get { return _focalLength; }
            // Setting through here keeps both lengths equal, but scroll zoom in CommonUpdate
            // changes only _focalLength, so the two drift apart after zooming.
            set { _focalLength = value; _lastFocalLength = value; }
        }
        public Vector3 Rotation
        {
            get { return _rotation; }
            set { _rotation = value; CalculateRotationTransform(); }
        }
        public BoundingFrustum ViewFrustum { get; private set; }
        public CameraState State { get; set; }
        public float MaxFocalLength { get { return _maxFocalLength; } set { _maxFocalLength = value; } }
        public float MinFocalLength { get { return _minFocalLength; } set { _minFocalLength = value; } }
        public SceneManager Owner { get { return _owner; } set { _owner = value; } }
        public bool EnableCollisionDetection { get; set; }
        public float HeightBias { get { return _heightBias; } set { _heightBias = value; } }
        public float ZoomFactor { get { return _zoomFactor; } set { _zoomFactor = value; } }

        /// <summary>
        /// True while the camera serves the scene editor.
        /// </summary>
        public bool InEditor { get; set; }

        /// <summary>
        /// Rebuilds only View from Position and Target, leaving the orbit as it is.
        /// </summary>
        public void UpdateOnlyViewMatrix()
        {
            // Unlike Update, this ignores HeightBias and any obstacle point.
            View = Matrix.CreateLookAt(Position, Target, Vector3.Up);
        }

        /// <summary>
        /// The ray from the eye through the viewport point (x, y).
        /// </summary>
        public Ray GetClickRay(float x, float y)
        {
            // Uses the View and Projection from the last Update, with (x, y) in pixels from the
            // top-left of a viewport the size of the owner; points unprojected at depth 0 and 1
            // give the ray's origin and direction.
            var viewport = new Viewport(0, 0, _owner.Width, _owner.Height);
            var near = viewport.Unproject(new Vector3(x, y, 0), Projection, View, Matrix.Identity);
            var far = viewport.Unproject(new Vector3(x, y, 1), Projection, View, Matrix.Identity);
            return new Ray(near, Vector3.Normalize(far - near));
        }

        public void Initialize()
        {

        }

        public void ResetViewport()
        {
            // 45-degree vertical field of view; the aspect ratio and planes are read from the
            // owner each call.
            Projection = Matrix.CreatePerspectiveFieldOfView((float)Math.PI / 4, _owner.AspectRatio, _owner.NearPlaneDistance, _owner.FarPlaneDistance);
        }

        private void CalculateRotationTransform()
        {
            // Direction is the rotated +Z axis, which points from the eye toward Target because
            // the eye sits on the rotated -Z side.
            _rotationTransform = Matrix.CreateRotationX(_rotation.X) * Matrix.CreateRotationY(_rotation.Y) * Matrix.CreateRotationZ(_rotation.Z);
            Direction = Vector3.Normalize(Vector3.TransformNormal(Vector3.Backward, _rotationTransform));
        }

        internal void Update(GameTime gameTime)
        {
            // Skipping a zero-sized owner avoids dividing by Width or Height in the aspect ratio
            // and mouse scaling; a locked camera keeps its last matrices and frustum.
            if (State == CameraState.Locked || _owner.Width == 0 || _owner.Height == 0)
            {
                return;
            }
            ResetViewport();
            // Reset each frame so Changed only reports movement since the previous Update.
            State = CameraState.None;
            switch (Mode)
            {
                // CameraMove orbits exactly like ThirdPerson but is excluded from collision
                // handling below.
                case CameraMode.ThirdPerson:
                case CameraMode.CameraMove:
                    ThirdPersonUpdate();
                    break;
                case CameraMode.FirstPerson:
                    FirstPersonUpdate();
                    break;
            }
            if (_lastPosition != Position || _lastTarget != Target)
            {
                State = CameraState.Changed;
                _lastPosition = Position;
                _lastTarget = Target;
            }
            if (EnableCollisionDetection && Mode == CameraMode.ThirdPerson)
            {
                // Collision is only queried on frames where the camera moved, so a still camera
                // keeps its last obstacle point.
                if (State == CameraState.Changed)
                {
                    var cd = this.CollisionDetect();
                    ObstacleHandle(cd.Spacing, cd.Obstacle);
                }
            }
            if (State == CameraState.Changed)
            {
                var target = Target;
                var position = _obstaclePosition.HasValue ? _obstaclePosition.Value : Position;
                // Raising eye and target by the same bias keeps the line of sight unchanged; with
                // bias 0.1 and Target (0,1,0) the camera looks at (0,1.1,0).
                target.Y += _heightBias;
                position.Y += _heightBias;
                InvertTransform = Matrix.Invert(Matrix.CreateTranslation(position)) * Matrix.Invert(_rotationTransform);
                View = Matrix.CreateLookAt(position, target, Vector3.Up);
            }
            // Rebuilt on every unlocked frame, even without movement, so a new aspect ratio from
            // ResetViewport reaches the frustum.
            ViewFrustum = new BoundingFrustum(View * Projection);
        }
        private void FirstPersonUpdate()
        {
            CommonUpdate();
            // First person keeps the eye at the minimum distance; scroll still changes
            // _focalLength, which only matters after switching back to third person.
            Position = Target + Vector3.Transform(new Vector3(0.0f, 0.0f, -_minFocalLength), _rotationTransform);
        }
        private void ThirdPersonUpdate()
        {
            CommonUpdate();
            // Negated because the eye sits on the -Z side of the rotated axes.
            var focalLength = _collisionState == CollisionDetectionState.None ? -_focalLength : -_lastFocalLength;
            Position = Target + Vector3.Transform(new Vector3(0.0f, 0.0f, focalLength), _rotationTransform);
        }

        private void CommonUpdate()
        {
            // && binds tighter than ||, so zoom applies when there is no obstacle, or when there
            // is one and the scroll is negative, which only shortens the distance.
            if (_obstaclePosition.HasValue && _deltaMouseScrollWheel < 0 || !_obstaclePosition.HasValue)
            {
                // The step equals delta * focalLength / zoomFactor, so zoom speed scales with
                // distance: delta 120 at length 8 with factor 1024 adds 0.9375 before clamping.
                _focalLength += (_deltaMouseScrollWheel / (_zoomFactor / _focalLength));
                _focalLength = MathHelper.Clamp(_focalLength, _minFocalLength, _maxFocalLength);
            }
            if (_deltaMousePosition != Vector2.Zero)
            {
                // A drag across the full width turns a full circle and a drag over the full height
                // pitches by half a turn; 100 pixels on an 800-wide view adds a quarter of pi to
                // yaw.
                _rotation.Y += (2 * _deltaMousePosition.X * (float)Math.PI) / _owner.Width;
                _rotation.X += (-_deltaMousePosition.Y * (float)Math.PI) / _owner.Height;
                // The float remainder keeps yaw within one turn either way and keeps its sign.
                _rotation.Y %= (float)(Math.PI * 2);
                // Clamping pitch below a quarter turn keeps the view direction from lining up with
                // Vector3.Up in CreateLookAt.
                _rotation.X = MathHelper.Clamp(_rotation.X, -_maxPitch, _maxPitch);
                CalculateRotationTransform();
                Direction = Vector3.Normalize(Vector3.TransformNormal(Vector3.Backward, _rotationTransform));
                State = CameraState.Changed;
            }
        }
    }
}
