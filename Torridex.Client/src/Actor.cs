/*
 * Moves a player character by mouse. InputHandle, when the movement operation is allowed, turns a
 * held left button into a unit direction from the actor toward the point under the cursor,
 * switches to the run behavior and points the camera at the actor. Releasing the button returns to
 * stand and clears the direction. Update advances the skinned animation and rebuilds the actor's
 * world matrix from that direction, then passes the new position through MoveHandle's bounds and
 * collision checks. _moveDirection is the state InputHandle writes and Update reads, and
 * AdjustCamera eases the camera toward a rotated offset above the actor.
 */
namespace Torridex.Client
{
    using System;
    using System.Windows;
    using Torridex.Core;
    using Torridex.Grappling;
    using Torridex.Renderer;
    using Torridex.Renderer.Graphics;
    using Torridex.SkeletalAnimation;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    public class Actor
    {
        private QuadPrimitive _moveTargetQuad;

        /// <summary>
        /// 相机追踪角色时的偏移倍率.
        /// </summary>
        private const float CameraTargetBias = 1.4f;

        /// <summary>
        /// 玩家.
        /// </summary>
        private Onliner _onliner;
        
        /// <summary>
        /// 移动中.
        /// </summary>
        private bool _moving;

        /// <summary>
        /// 控制方向.
        /// </summary>
        private Vector3 _moveDirection;

        /// <summary>
        /// 动作行为(待机/跑动).
        /// </summary>
        private CharactarBehavior _movementBehavior;

        /// <summary>
        /// 控件窗口中的鼠标（由场景渲染器从控件的鼠标事件设置）。
        /// </summary>
        public MouseState MouseState { get; set; }

        public QuadPrimitive MoveTargetQuad {
            get {
                return this._moveTargetQuad;
            }
            set {
                this._moveTargetQuad = value;
            }
        }

        /// <summary>
        /// 角色关联的玩家对象.
        /// </summary>
        public Onliner Onliner {
            get {
                return this._onliner;
            }
            set {
                this._onliner = value;
            }
        }
        
        /// <summary>
        /// 构造. 
        /// </summary>
        /// <param name="onliner">玩家</param>
        public Actor(Onliner onliner) {
            this._onliner = onliner;
        }

        /// <summary>
        /// 终止运动。
        /// </summary>
        public void Stop() {
            // With a zero direction, Update's Atan2(0, 0) gives 0, so the actor turns to yaw 0 and
            // its per-frame offset of direction / 5 is zero, which holds it in place.
            this._moveDirection.X = 0;
            this._moveDirection.Y = 0;
            this._moveDirection.Z = 0;
        }
        
        /// <summary>
        /// 输入。
        /// </summary>
        /// <param name="gameTime"></param>
        public void InputHandle(GameTime gameTime, Camera camera) {
            this.MouseMovementHandle(gameTime, camera);
        }

        /// <summary>
        /// 获取运动行为.
        /// </summary>
        /// <returns></returns>
        internal bool IsRun() {
            return this._movementBehavior == CharactarBehavior.run;
        }

        /// <summary>
        /// Toggles between stand and run and restarts the clip whose index is the behavior's
        /// integer value, so Clips must be ordered like CharactarBehavior. Unlike the mouse
        /// handler, it sets neither Action nor CurrentMovement.
        /// </summary>
        internal void SwitchMovementBehavior() {
            if (this._movementBehavior == CharactarBehavior.stand) {
                this._movementBehavior = CharactarBehavior.run;
                this._onliner.CurrentAnimationController.StartClip(this._onliner.DAESharackSkinnedModel.Animations.Clips[(int)this._movementBehavior]);
            }
            else {
                this._movementBehavior = CharactarBehavior.stand;
                this._onliner.CurrentAnimationController.StartClip(this._onliner.DAESharackSkinnedModel.Animations.Clips[(int)this._movementBehavior]);
            }
        }

        #region ^handle

        /// <summary>
        /// 鼠标点击控制。
        /// </summary>
        private void MouseMovementHandle(GameTime gameTime, Camera camera) {
            // When movement is not allowed, the method returns before reading the mouse, so
            // neither a press nor a release changes any state.
            if (!AuthenticOperationType.RestraintContains(AuthenticOperationAreaType.Basis, AuthenticOperationType.Net.Actor.Movement)) {
                return;
            }

            var mouse = this.MouseState;
            if (mouse.LeftButton == ButtonState.Pressed) {
                // A paused controller is resumed so the run clip actually plays while the button
                // is held.
                if (this._onliner.CurrentAnimationController.AnimationMode == AnimationMode.Paused) {
                    this._onliner.CurrentAnimationController.AnimationMode = AnimationMode.Running;
                }

                var elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                var movement = this._onliner.GetMovementSpeed();

                // Vector from the actor to the world point the mouse ray hits. For example, an
                // actor at (0,0,0) and a hit at (3,0,4) give (0.6,0,0.8) after normalizing.
                var moveDirection = Input.GetMouseRayHitPosition(mouse.X, mouse.Y, camera) - this._onliner.Matrix.Translation;

                // Normalizing is done only for a nonzero length, so a hit exactly on the actor
                // leaves a zero direction instead of dividing by zero.
                if (moveDirection.LengthSquared() > 0) {
                    moveDirection.Normalize();
                }

                this._moving = true;
                this._moveDirection = moveDirection;
                this._movementBehavior = CharactarBehavior.run;
                // A new movement record starting at the current position is created on every frame
                // the button stays pressed.
                this._onliner.CurrentMovement = new CharactarMovement(this._onliner, this._onliner.Position, this._movementBehavior.GetMovementSpeed());
                this._onliner.Action = this._movementBehavior;

                camera.Target = this._onliner.Matrix.Translation;
                camera.HeightBias = CameraTargetBias;
            }
            else if (this._moving) {
                this._moving = false;
                // If stopping is not allowed, _moving is still cleared but the direction is kept,
                // so Update goes on applying it.
                if (AuthenticOperationType.RestraintContains(AuthenticOperationAreaType.Basis, AuthenticOperationType.Net.Actor.Stop)) {
                    this._movementBehavior = CharactarBehavior.stand;
                    this._onliner.Action = this._movementBehavior;
                    this.Stop();
                }
            }
        }

        /// <summary>
        /// 调节相机。
        /// </summary>
        /// <param name="camera"></param>
        public void AdjustCamera(Camera camera) {
            // The offset (Direction.X, 50, 100) is turned by the camera rotation and added to a
            // point 10 units above the actor.
            var poffset = Vector3.Transform(new Vector3(camera.Direction.X, 50, 100), Matrix.CreateFromYawPitchRoll(camera.Rotation.Y, camera.Rotation.X, camera.Rotation.Z));
            var pos = new Vector3(this._onliner.Matrix.Translation.X, this._onliner.Matrix.Translation.Y + 10, this._onliner.Matrix.Translation.Z) + poffset;

            // Moves the camera 5% of the remaining gap per call, so the gap shrinks by a factor of
            // 0.95 each frame (about half after 14 calls).
            camera.Position = Vector3.Lerp(camera.Position, pos, 0.05f);
            // Only the view matrix is rebuilt; the projection is left as it is.
            camera.UpdateOnlyViewMatrix();
        }

        /// <summary>
        /// 移动控制。
        /// </summary>
        /// <param name="changedValue">修正的值</param>
        /// <param name="lastPosition">模型现在在的坐标</param>
        /// <param name="camera"></param>
        private void MoveHandle(ref Vector3 changedValue, ref Vector3 lastPosition, Camera camera) {
            // Only X is clamped, to the range -6 to 6; Z has no bound here.
            const float wallLimit = 6f;

            // 超过场景边界的情况
            if (lastPosition.X > wallLimit) {
                lastPosition.X = wallLimit;
            }
            else if (lastPosition.X < 0 - wallLimit) {
                lastPosition.X = 0 - wallLimit;
            }
            
            // A position below the ground is lifted to Y = 0, and the lift is added to
            // changedValue. For example, Y = -0.3 adds 0.3 to changedValue.Y.
            if (lastPosition.Y <= 0) {
                changedValue.Y += 0 - lastPosition.Y;
                lastPosition.Y = 0;
            }

            // 场景中的地面和墙面（碰撞三角形）
            if (camera.Owner != null && this._onliner.CurrentMovement != null) {
                var last = this._onliner.Position;
                // Onliner.Position is set to the candidate before the check, with the old position
                // passed by reference. A non-null hit replaces the candidate.
                this._onliner.Position = lastPosition;
                var hit = this._onliner.CollisionDetect(camera.Owner, ref last);
                lastPosition = hit ?? lastPosition;
            }
        }

        #endregion

        #region ^render

        /// <summary>
        /// 渲染准备工作.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="camera"></param>
        public void Update(GameTime gameTime, Camera camera) {
            var elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The clip is advanced by real elapsed seconds with an identity root transform.
            this._onliner.CurrentAnimationController.Advance(elapsedTime, Matrix.Identity);
            this.Onliner.DAESharackSkinnedModel.SetDiffuseLight();
            this.Onliner.DAESharackSkinnedModel.SetSkinTransforms();
            
            // directions
            var rotation = (float)Math.Atan2(this._moveDirection.X, this._moveDirection.Z);

            // The matrix scales, then turns about Y, then translates to the current position plus
            // a fifth of the direction. A unit direction therefore moves 0.2 units per Update,
            // whatever the frame time.
            var matrix = Matrix.CreateScale(this.Onliner.Scale)
                       * Matrix.CreateRotationY(rotation)
                       * Matrix.CreateTranslation(this.Onliner.Matrix.Translation + this._moveDirection / 5);
                
            // Distance for this frame is speed times seconds. For example, speed 5 at 0.016 s
            // gives 0.08.
            var derectionMove = this.Onliner.GetMovementSpeed() * elapsedTime;
            var changedValue = this._moveDirection * derectionMove;
            
            // handle
            var position = matrix.Translation;
            this.MoveHandle(ref changedValue, ref position, camera);
            matrix.Translation = position;

            // The clamped and collided position becomes the actor's new world matrix.
            this.Onliner.Matrix = matrix;
        }
        
        /// <summary>
        /// 渲染.
        /// </summary>
        public void Render() {
        }

        #endregion
    }
}
