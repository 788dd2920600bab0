/*
 * Extension methods that move characters over scene geometry, pick entities under the mouse and
 * load avatar models. On each step, the character overload of CollisionDetect builds a volume
 * spanning the last and current positions. It collects wall hits into CollideMetopes and casts a
 * ray down from above to refill CollideGravitons. It then takes the highest ground hit inside a
 * height window, pushes the character by the metope offsets, snaps Y to the ground and stores the
 * result in the caller's lastPosition. Both lists live on the Charactar and are cleared and
 * refilled on every call. Load decodes the packed avatar number into skeleton and skin file names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torridex.Renderer;
using Torridex.Service.Data;
using Torridex.SkeletalAnimation;
using Microsoft.Xna.Framework;

namespace Torridex.Client
{
    public static class CreatureExtensionMethods
    {
        /// <summary>
        /// The character's bounds in its own space: 0.4 wide and deep, 1.8 tall from the feet. It
        /// is merged with the segment from lastPosition to Position to form the moving volume.
        /// </summary>
        private static BoundingBox CharactarAabb = new BoundingBox(new Vector3(-0.2f, 0, -0.2f), new Vector3(0.2f, 1.8f, 0.2f));

        #region Movement

        /// <summary>
        /// Only walk and run have a speed. Any other behaviour throws, so callers must filter with
        /// IsMovementBehavior first.
        /// </summary>
        public static float GetMovementSpeed(this CharactarBehavior behavior)
        {
            switch (behavior)
            {
                case CharactarBehavior.walk:
                    return 0.055f;

                case CharactarBehavior.run:
                    return 0.12f;

                default:
                    throw new NotSupportedException("CharactarBehavior." + behavior + " is not supported.");
            }
        }

        /// <summary>
        /// Must accept exactly the cases GetMovementSpeed handles, since callers use this check to
        /// avoid its exception.
        /// </summary>
        public static bool IsMovementBehavior(this CharactarBehavior behavior)
        {
            switch (behavior)
            {
                case CharactarBehavior.walk:
                case CharactarBehavior.run:
                    return true;

                default:
                    return false;
            }
        }

        public static void AddMovement(this Charactar charactar, CharactarBehavior behavior, Vector3 position)
        {
            charactar.PlayAnimation(behavior.ToString());
            // Looped so the walk or run cycle keeps playing for the whole move.
            charactar.CurrentAnimationController.SetReplayOnEnd(true);
            charactar.MoveTo(position, behavior.GetMovementSpeed(), true);
            charactar.CurrentMovement.WalkingToDestination();
        }

        /// <summary>
        /// The vertices are the eight corners of the box between lastPosition and
        /// CurrentMovement.LastPosition, taken through the character transform. The AABB is
        /// CharactarAabb merged with the box from lastPosition to Position, then passed through
        /// SetBoundings with the same transform.
        /// </summary>
        public static void GetMovingVolume(this Charactar charactar, ref Vector3 lastPosition, out Vector3[] movingVolumeVertices, out BoundingBox movingVolumeAabb)
        {
            var charactarToWorld = charactar.GetTransform();
            movingVolumeVertices = lastPosition.GetAabb(charactar.CurrentMovement.LastPosition).GetCorners().Transform(charactarToWorld);
            movingVolumeAabb = BoundingBox.CreateMerged(CharactarAabb, new BoundingBox(lastPosition, charactar.Position)).SetBoundings(charactarToWorld);
        }
        #endregion

        #region Collision detect

        internal static Vector3[] Transform(this Vector3[] vertices, Matrix transform)
        {
            // The transform is done in place and returns the same array, so callers that need the
            // original must clone it first.
            Vector3.Transform(vertices, ref transform, vertices);
            return vertices;
        }

        private static bool Steep(this Vector3 normal)
        {
            float cosSteep = 0.35f;
            // True when the normal's Z lies strictly between -0.35 and 0.35. For example,
            // (0,1,0.2) gives true and (0,0.5,0.9) gives false.
            return normal.Z > -cosSteep && normal.Z < cosSteep;
        }

        /// <summary>
        /// First a coarse submesh test against the AABB and corners. Each candidate triangle is
        /// then tested against 16 boxes. A triangle that touches a box and is hit by the downward
        /// ray is recorded as a metope.
        /// </summary>
        public static void CollisionDetect(Charactar charactar, Entity entity, ref Ray ray, Vector3[] movingVolumeVertices, ref BoundingBox movingVolumeAabb)
        {
            foreach (var submesh in entity.Mesh.Submeshes)
            {
                var intersects = submesh.FastIntersectNonPlanarTriangles(movingVolumeAabb, movingVolumeVertices);
                if (intersects.Any())
                {
                    var worldToCharactar = charactar.GetTransform();
                    var entityToWorld = entity.GetTransform();
                    // The character transform times the entity transform that GetTransform builds
                    // with the true flag. It takes the corners into the entity's space for the
                    // per-triangle tests.
                    var charactarToEntity = worldToCharactar * entity.GetTransform(entity.Position, entity.EulerAngles, entity.Scale, true);
                    foreach (var intersect in intersects)
                    {
                        var intersectTriangle = intersect.Item2;
                        // Cloned because Transform overwrites the array in place. Without the
                        // clone, the shared corners would drift for every later triangle and
                        // entity.
                        var movingVolumeTriangleVertices = ((Vector3[])movingVolumeVertices.Clone()).Transform(charactarToEntity);
                        // Each box spans two corners. Corner i is paired with i+1 and i+2,
                        // wrapping modulo 8, which gives 16 pairs from (0,1),(0,2) to (7,0),(7,1).
                        var test1 = intersectTriangle.FastIntersect(new BoundingBox(movingVolumeTriangleVertices[0], movingVolumeTriangleVertices[1]));
                        var test2 = intersectTriangle.FastIntersect(new BoundingBox(movingVolumeTriangleVertices[0], movingVolumeTriangleVertices[2]));
                        var test3 = intersectTriangle.FastIntersect(new BoundingBox(movingVolumeTriangleVertices[1], movingVolumeTriangleVertices[2]));
                        var test4 = intersectTriangle.FastIntersect(new BoundingBox(movingVolumeTriangleVertices[1], movingVolumeTriangleVertices[3]));
                        var test5 = intersectTriangle.FastIntersect(new BoundingBox(movingVolumeTriangleVertices[2], movingVolumeTriangleVertices[3]));
                        var test6 = intersectTriangle.FastIntersect(new BoundingBox(movingVolumeTriangleVertices[2], movingVolumeTriangleVertices[4]));
                        var test7 = intersectTriangle.FastIntersect(new BoundingBox(movingVolumeTriangleVertices[3], movingVolumeTriangleVertices[4]));
                        var test8 = intersectTriangle.FastIntersect(new BoundingBox(movingVolumeTriangleVertices[3], movingVolumeTriangleVertices[5]));
                        var test9 = intersectTriangle.FastIntersect(new BoundingBox(movingVolumeTriangleVertices[4], movingVolumeTriangleVertices[5]));
                        var test10 = intersectTriangle.FastIntersect(new BoundingBox(movingVolumeTriangleVertices[4], movingVolumeTriangleVertices[6]));
                        var test11 = intersectTriangle.FastIntersect(new BoundingBox(movingVolumeTriangleVertices[5], movingVolumeTriangleVertices[6]));
                        var test12 = intersectTriangle.FastIntersect(new BoundingBox(movingVolumeTriangleVertices[5], movingVolumeTriangleVertices[7]));
                        var test13 = intersectTriangle.FastIntersect(new BoundingBox(movingVolumeTriangleVertices[6], movingVolumeTriangleVertices[7]));
                        var test14 = intersectTriangle.FastIntersect(new BoundingBox(movingVolumeTriangleVertices[6], movingVolumeTriangleVertices[0]));
                        var test15 = intersectTriangle.FastIntersect(new BoundingBox(movingVolumeTriangleVertices[7], movingVolumeTriangleVertices[0]));
                        var test16 = intersectTriangle.FastIntersect(new BoundingBox(movingVolumeTriangleVertices[7], movingVolumeTriangleVertices[1]));

                        if (test1 || test2 || test3 || test4 || test5 || test6 || test7 || test8 || test9 || test10 || test11 || test12 || test13 || test14 || test15 || test16)
                        {
                            // The candidate is taken to world space and tested against the
                            // downward ray. The metope is only kept when the ray hits it.
                            var intersectPosition = (intersect.Item1.Transform(entityToWorld) * intersect.Item2).Intersects(ray);
                            if (intersectPosition.HasValue) charactar.CollideMetopes.Add(new Metope(entity, intersectTriangle, ray));
                        }
                    }
                }
            }
        }

        public static void GetMetopeList(this Charactar charactar, SceneManager sceneManager, ref Vector3 lastPosition)
        {
            Vector3[] movingVolumeVertices;
            BoundingBox movingVolumeAabb;
            charactar.GetMovingVolume(ref lastPosition, out movingVolumeVertices, out movingVolumeAabb);
            // The origin is Position plus 0.25 times (Up plus the sum of the eight corners), which
            // is twice their centroid plus 0.25 up. If all corners were zero, the origin would sit
            // 0.25 above Position.
            var ray = new Ray(charactar.Position + movingVolumeVertices.Aggregate((Vector3.Zero + Vector3.Up), (accumulate, vertex) => accumulate + vertex) * 0.25f, Vector3.Down);
            // Cleared before refilling, so it holds only this step's hits; only direct children of
            // the scene root are tested.
            charactar.CollideMetopes.Clear();
            foreach (var entity in sceneManager.Root.Children)
            {
                CollisionDetect(charactar, entity, ref ray, movingVolumeVertices, ref movingVolumeAabb);
            }
        }

        public static Ray GetMouseRay(this Camera camera, bool isClickMousePosition)
        {
            var mousePosition = isClickMousePosition ? camera.ClickMousePosition : camera.MousePosition;
            return camera.GetClickRay(mousePosition.X, mousePosition.Y);
        }

        /// <summary>
        /// Returns the first hit in list order, or null. In the editor, root children are tried in
        /// reverse order without the dragged entity, then the dragged entity, then the selected
        /// one, so those two win only when nothing else is hit. Outside the editor, only Entity
        /// children are tried, last child first.
        /// </summary>
        public static Vector3? CollisionDetect(this Camera camera, Ray ray)
        {
            var entities = new LinkedList<Tuple<Entity, Vector3?>>();
            var calcuteIntersectPosition = new Action<Entity>(x =>
            {
                Vector3? intersectPosition = null;
                CollisionDetect(x, ref ray, ref intersectPosition);
                entities.AddLast(new Tuple<Entity, Vector3?>(x, intersectPosition));
            });
            if (camera.InEditor)
            {
                foreach (var entity in camera.Owner.Root.Children.Reverse())
                {
                    if (entity != EntityEditor.Instance.DragEntity)
                    {
                        calcuteIntersectPosition(entity);
                    }
                }
                if (EntityEditor.Instance.DragEntity != null)
                {
                    calcuteIntersectPosition(EntityEditor.Instance.DragEntity);
                }
                if (EntityEditor.Instance.SelectedEntity != null)
                {
                    calcuteIntersectPosition(EntityEditor.Instance.SelectedEntity);
                }
            }
            else
            {
                foreach (var entity in (from entity in camera.Owner.Root.Children where entity is Entity select entity as Entity).Reverse())
                {
                    calcuteIntersectPosition(entity);
                }
            }
            var hasPosition = from entity in entities where entity.Item2.HasValue select entity;
            return hasPosition.Any() ? hasPosition.First().Item2 : (Vector3?)null;
        }

        private static void CollisionDetect(Entity entity, ref Ray ray, ref Vector3? intersectPosition)
        {
            if (entity.IsDetectableMouseRay)
            {
                // A cheap world-space bounding-sphere test gates the exact entity.Intersects call.
                // Entities that are not IsDetectableMouseRay leave the result null.
                var boundingSphere = entity.Mesh.BoundingSphere.Transform(entity.GetTransform());
                if (ray.Intersects(boundingSphere) != null) intersectPosition = entity.Intersects(ray);
            }
        }


        /// <summary>
        /// Returns the new position with Y on the ground, or null when no ground hit lies in range.
        /// On null, neither Position nor lastPosition is changed.
        /// </summary>
        public static Vector3? CollisionDetect(this Charactar charactar, SceneManager sceneManager, ref Vector3 lastPosition)
        {
            charactar.GetMetopeList(sceneManager, ref lastPosition);
            Nullable<float> groundHeight = null;
            // The ground hits are those of this step's position.
            charactar.GetGroundHeight(sceneManager, ref groundHeight);
            // From high to low, the first should be ground.
            foreach (var g in from g in charactar.CollideGravitons orderby g.Item3.Position.Y descending select g)
            {
                // Gravitons are tried highest first. The first one inside the height window in the
                // ground-height overload below is taken as ground.
                charactar.GetGroundHeight(g, out groundHeight);
                if (groundHeight.HasValue) break;
            }
            if (!groundHeight.HasValue)
            {
                // Refills CollideGravitons only; this overload does not assign groundHeight, so it
                // is still null when the check below runs.
                charactar.GetGroundHeight(sceneManager, ref groundHeight);
            }

            if (groundHeight.HasValue)
            {
                var movingOffset = Vector3.Zero;
                // Every metope's offset is added. With no metopes the offset is zero.
                foreach (var metope in charactar.CollideMetopes)
                {
                    Vector3 metopeOffset;
                    GetMovingOffset(metope, out metopeOffset);
                    movingOffset += metopeOffset;
                }
                // The pushes are applied to Position before newPosition is read.
                charactar.Position += movingOffset;

                var newPosition = charactar.Position;
                var movingDirection = (newPosition - lastPosition).GetPlaneHorizontalDirection();
                // The direction changes only when not paused, when Y is unchanged by the step and
                // when there was horizontal movement. It is not normalised: a step from (0,0,0) to
                // (3,0,4) sets (3,0,4), while a step to (1,0.2,0) keeps the old direction.
                if (!charactar.Paused) charactar.Direction = lastPosition.Y.Equals(newPosition.Y) ? (movingDirection == Vector3.Zero ? charactar.Direction : movingDirection) : charactar.Direction;
                // Only the returned value carries the ground Y. Position keeps its own Y.
                newPosition.Y = groundHeight.Value;
                // Written back through ref so the next call measures its step from here.
                lastPosition = newPosition;

                return newPosition;
            }
            return null;
        }

        /// <summary>
        /// Casts down from 15 units above the character, for detectable entities within 15 units.
        /// Hits replace those in CollideGravitons, which CollisionDetect then reads.
        /// </summary>
        private static void GetGroundHeight(this Charactar charactar, SceneManager sceneManager, ref Nullable<float> groundHeight)
        {
            var gravity = new Ray(charactar.Position + Vector3.Up * 15, -Vector3.Up);
            var collideGravitons = charactar.CollideGravitons.LinkedList;
            collideGravitons.Clear();
            foreach (var entity in sceneManager.Root.Children)
            {
                // Entities are filtered by the 3D distance between their origins and the
                // character, not by their bounds.
                if (entity.IsDetectableRayRay && (charactar.Position - entity.Position).Length() < 15)
                    entity.GravitonDetector(charactar, ref gravity, collideGravitons);
            }
        }

        /// <summary>
        /// Ground is accepted in [Y minus the character's movement speed, Y+1), and adjust adds
        /// nothing. For example, with Y=2 and a speed of 0.1, ground at 1.95 or 2.5 is accepted,
        /// while 3.0 or 1.8 is rejected.
        /// </summary>
        private static void GetGroundHeight(this Charactar charactar, Tuple<Entity, Triangle, Ray> ground, out Nullable<float> height)
        {
            height = null;
            Vector3? groundPosition = (ground.Item1.GetTransform() * ground.Item2).Intersects(ground.Item3);
            if (groundPosition.HasValue)
            {
                float groundHeight = groundPosition.Value.Y;
                const float adjust = 0.0f;
                float minHeight = charactar.Position.Y - charactar.GetMovementSpeed() - adjust;
                float maxHeight = charactar.Position.Y + 1;
                if (groundHeight < maxHeight && minHeight <= groundHeight) height = groundHeight;
            }
        }

        private static void GetMovingOffset(Tuple<Entity, Triangle, Ray> metope, out Vector3 movingOffset)
        {
            var entity = metope.Item1;
            var entityMesh = entity.Mesh;
            // NOTE: Should consider scale, there will be a null reference exception If use entityMesh.FastIntersectTriangle with a scaled entity.
            var entityToWorld = entity.GetTransform();
            // The ray is tested against the triangle in world space, without the entity's scale.
            var hasPosition = metope.Item3.Intersects(metope.Item2.Transform(entityToWorld));
            // The offset is Direction times sqrt(t / |Direction|²), where t is the ray hit value.
            // For example, Direction (0,-1,0) with t=4 gives (0,-2,0); a miss gives zero.
            movingOffset = hasPosition.HasValue ?
                metope.Item3.Direction * (float)Math.Sqrt(hasPosition.Value / metope.Item3.Direction.LengthSquared()) : Vector3.Zero;
        }
        #endregion
        #region Higher level functions
        public static void PlayBehavior(this Charactar charactar, CharactarBehavior cb)
        {
            // Start the same one animation will replay on completion
            if (cb == CharactarBehavior.stand && charactar.GetAnimationByName(cb.ToString()).CurrentTime > 0.1f) return;
            // Restarts the named animation, sets it to replay when it ends and drops any movement
            // that AddMovement set up.
            charactar.PlayAnimation(cb.ToString());// Reset the animation to first frame
            charactar.CurrentAnimationController.ReplayOnCompletion = cb.ToString();
            charactar.CurrentMovement = null;
        }

        /// <summary>
        /// Load and apply animator
        /// </summary>
        /// <param name="playDefaultBehavior"></param>
        public static void Load(this Charactar charactar, long avatar, bool playDefaultBehavior)
        {
            charactar.Scale = new Vector3(1, 1, 1);
            charactar.UseDefaultSkeleton();
            // The avatar's bytes: hair, body texture, body, sex (1 male). The skeleton per sex
            // (AppPath.Ske) gets a skin for the body and one for the hair (AppPath.Ski).
            var bytes = BitConverter.GetBytes(avatar);
            charactar.Avatar = avatar;
            // BitConverter follows the machine's byte order, so on little-endian hardware byte 0
            // is the lowest. For example, avatar 0x01020003 gives hair 3, body 2 and male, which
            // loads male_body_2.ski and male_hair_3.ski.
            charactar.IsMale = bytes[3] == 1;
            var sex = charactar.IsMale ? "male" : "female";
            // Without an AnimationManager, Avatar and IsMale are still set, but no skeleton or
            // skins load and no default behaviour plays.
            if (charactar.AnimationManager == null) return;
            try
            {
                var skeleton = Path.Combine(AppPath.Ske, sex + ".ske");
                // An existing animation is reused by swapping its skeleton; otherwise a new one is
                // built.
                if (charactar.Animation == null)
                    charactar.Animation = new Torridex.SkeletalAnimation.SkeletalAnimation(charactar.AnimationManager, skeleton);
                else
                    charactar.Animation.UpdateSkeletal(skeleton);
                // The body goes into slot 0 and the hair into slot 1.
                charactar.Animation.AddSkin(Path.Combine(AppPath.Ski, sex + "_body_" + bytes[2] + ".ski"), 0, EffectType.Standard, true);
                charactar.Animation.AddSkin(Path.Combine(AppPath.Ski, sex + "_hair_" + bytes[0] + ".ski"), 1, EffectType.Standard, true);
            }
            catch (Exception e)
            {
                // Load failures are only logged, and the default behaviour below still plays.
                Torridex.Service.LogFile.WriteLine(e.Message);
            }
            if (playDefaultBehavior) charactar.PlayBehavior(CharactarBehavior.stand);
        }

        /// <summary>
        /// A move relayed for another user: walk and run go to the position, any other behaviour
        /// is played where the user stands.
        /// </summary>
        public static void ApplyMovement(this Charactar charactar, CharactarBehavior behavior, Float3 position, Float3? direction)
        {
            // A direction with zero X and Z is ignored, and Y is dropped so the facing stays flat.
            if (direction.HasValue && (direction.Value.X != 0 || direction.Value.Z != 0))
                charactar.Direction = new Vector3(direction.Value.X, 0, direction.Value.Z);
            if (behavior.IsMovementBehavior())
                charactar.AddMovement(behavior, new Vector3(position.X, position.Y, position.Z));
            else
            {
                // Behaviours that are not movement place the character at the position at once.
                charactar.Position = new Vector3(position.X, position.Y, position.Z);
                charactar.PlayBehavior(behavior);
            }
        }

        public static void Load(this Charactar charactar, long avatar)
        {
            // Hidden while the model loads and shown again afterwards.
            charactar.Visible = false;
            charactar.Load(avatar, true);
            charactar.Visible = true;
        }

        /// <summary>
        /// Load and apply animator
        /// </summary>
        /// <param name="playDefaultBehavior"></param>
        public static void Load(this Charactar charactar, Nullable<long> avatar, bool playDefaultBehavior)
        {
            // The avatar must have a value, because casting a null Nullable<long> throws
            // InvalidOperationException.
            charactar.Load((long)avatar, playDefaultBehavior);
        }

        public static Vector3 GetPlaneHorizontalDirection(this Vector3 direction)
        {
            if (direction == Vector3.Zero) return Vector3.Zero;
            // The plane through those points has normal (0,1,0), so distance is just the Y part of
            // direction. For example, (3,2,4) becomes (3,0,4); the result is not normalised.
            var normal = new Plane(Vector3.Left, Vector3.Backward, Vector3.Right).Normal;
            var distance = new Plane(normal, 0f).DotNormal(direction);
            // Subtracts the component along the unit normal of the plane through Left, Backward
            // and Right (the horizontal plane), keeping the part that lies in that plane.
            return (Vector3.Subtract(direction, normal * distance));
        }
        #endregion

        public static void ApplyTransform(this Charactar charactar)
        {
            charactar.UpdateTransform();
        }

        #region Higher level functions - horizon "charactar" version
        public static void SetDirection(this Creature creature, Vector3 direction)
        {
            // The facing point is stored 100 units along direction from the creature's head
            // position.
            creature.Facing = creature.HostMap.GetCreatureHeadPos(creature) + direction * 100;
        }

        public static Vector3 GetDirection(this Creature creature)
        {
            // Reverses SetDirection using an estimated head: the frame translation plus handle 3's
            // spine direction times 0.005×(Height×0.001−1.1)+1.61. For example, Height 1100 gives
            // a scale of 1.61 and Height 2100 gives 1.615.
            return (creature.Facing - (creature.Frame.Translation + (((0.005f * ((creature.Height * 0.001f) - 1.1f)) + 1.61f) * creature.HandlePoint(3).SpineDirection))) / 100;
        }

        public static void ApplyTransform(this Creature creature)
        {
            creature.UpdateTransform();
        }
        #endregion
    }
}
