/*
 * Exercises the renderer's camera, camera collision, triangle and ray math, spatial cell bounds
 * and scene-data persistence without a graphics device. Each camera test builds a fresh 800 x 600
 * SceneManager and sets mouse or wheel deltas on its Camera. It then calls Render once so the
 * camera applies them. Results are read from Rotation, FocalLength, Position and the eye point
 * recovered from the view matrix. Collision tests first put a single wall entity into one cell of
 * an EntityManager registered in the scene's Emcd. The scene-data test writes to a temporary
 * directory and always deletes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Torridex.Renderer;
using Xunit;

namespace Torridex.Tests
{
    public class RendererTests
    {
        /// <summary>
        /// Every test gets its own scene, so camera state never carries over. The 800 width is what
        /// makes a 200-pixel drag a quarter turn in the first test.
        /// </summary>
        static SceneManager Scene() => new SceneManager { Width = 800, Height = 600 };

        /// <summary>
        /// The view matrix maps world space to camera space, so its inverse maps the camera origin
        /// back into the world. Its translation is therefore the eye position.
        /// </summary>
        static Vector3 Eye(Camera camera) => Matrix.Invert(camera.View).Translation;

        /// <summary>
        /// Positions come out of matrix inversion and trigonometry, so they are compared within a
        /// distance of 0.001 rather than exactly.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) =>
            Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"{expected} != {actual}");

        [Fact]
        public void Camera_turns_with_the_mouse_and_zooms_with_the_wheel()
        {
            var scene = Scene();
            var camera = scene.Camera;
            camera.DeltaMousePosition = new Vector2(200, 0); // a quarter of the width: π/2 of yaw
            camera.DeltaMouseScrollWheel = 128;              // 128 / (1024 / 8) = 1 unit farther
            scene.Render(new GameTime());

            Assert.Equal(MathHelper.PiOver2, camera.Rotation.Y, 4);
            // A result of 9 after the one-unit step means the focal length starts at 8. The
            // collision test expects that same 8 to be kept.
            Assert.Equal(9f, camera.FocalLength, 4);
            // After a quarter yaw the point one focal length behind the target lies on -X, giving
            // (-9, 0, 0). The eye in the next check sits 0.1 above it.
            Near(new Vector3(-9, 0, 0), camera.Position);
            Near(new Vector3(-9, 0.1f, 0), Eye(camera));
        }

        [Fact]
        public void Camera_clamps_pitch_and_zoom_and_skips_when_locked_or_sizeless()
        {
            var scene = Scene();
            var camera = scene.Camera;
            // These deltas overshoot any range, so the results must equal the clamp bounds exactly
            // and no tolerance is used.
            camera.DeltaMousePosition = new Vector2(0, -100000);
            camera.DeltaMouseScrollWheel = 1000000;
            scene.Render(new GameTime());
            Assert.Equal(camera.MaxPitch, camera.Rotation.X);
            Assert.Equal(camera.MaxFocalLength, camera.FocalLength);

            camera.DeltaMouseScrollWheel = -1000000;
            scene.Render(new GameTime());
            Assert.Equal(camera.MinFocalLength, camera.FocalLength);

            // The whole view matrix is compared, so a locked camera must leave it unchanged bit
            // for bit despite the pending 300-pixel drag.
            var view = camera.View;
            camera.State = CameraState.Locked;
            camera.DeltaMousePosition = new Vector2(300, 0);
            scene.Render(new GameTime());
            Assert.Equal(view, camera.View);

            camera.State = CameraState.None;
            // With a zero-width viewport the render must not touch the camera, which the unchanged
            // yaw shows.
            scene.Width = 0;
            var yaw = camera.Rotation.Y;
            scene.Render(new GameTime());
            Assert.Equal(yaw, camera.Rotation.Y);
        }

        // A wall 4 units behind the target, on the camera's side; local triangle at z = 0 moved by the entity's transform.
        static Entity Wall(bool facingTarget, CollisionDetectionType type = CollisionDetectionType.Camera)
        {
            // Swapping b and c below reverses the winding and so flips the normal, which gives the
            // back-facing variant.
            var a = new Vector3(-5, -5, 0); var b = new Vector3(5, -5, 0); var c = new Vector3(0, 5, 0);
            var entity = new Entity { CollisionDetectionType = type, Transform = Matrix.CreateTranslation(0, 0, -4) };
            entity.ReducedModelData.TriangleList.Add(facingTarget ? new Triangle(a, b, c) : new Triangle(a, c, b));
            // The bounding box is a thin slab around the local z = 0 plane, the plane the triangle
            // lies in.
            entity.ReducedModelData.AabbList = new List<BoundingBox> { new BoundingBox(new Vector3(-5, -5, -0.1f), new Vector3(5, 5, 0.1f)) };
            return entity;
        }

        /// <summary>
        /// Cell (0, 0, -1) with 64-unit cells covers z from -64 up to 0, so it holds the wall at z
        /// = -4. That wall lies between the target and an eye 8 units back.
        /// </summary>
        static Camera CollidingCamera(Entity wall)
        {
            var scene = Scene();
            var manager = new EntityManager(new SpaceDescription(64, 64, SpaceType.ThreeDimension));
            manager.Space.Cells[new SpaceCell(0, 0, -1)] = new HashSet<Entity> { wall };
            scene.Emcd[EntityManager.Get(64, 64)] = manager;
            // Collision is off unless this flag is set, so without it the eye would stay at z =
            // -8.
            scene.Camera.EnableCollisionDetection = true;
            scene.Render(new GameTime());
            return scene.Camera;
        }

        [Fact]
        public void Camera_collision_pulls_the_eye_in_front_of_a_wall()
        {
            var camera = CollidingCamera(Wall(true));
            Near(new Vector3(0, 0.1f, -4), Eye(camera));
            Near(new Vector3(0, 0, -8), camera.Position); // the full distance stays for the next frame

            // while pulled in, a wheel step outward is ignored
            camera.DeltaMouseScrollWheel = 128;
            // Owner leads back to the scene that created the camera, so this renders the same
            // scene again.
            camera.Owner.Render(new GameTime());
            Assert.Equal(8f, camera.FocalLength);
        }

        [Fact]
        public void Camera_collision_ignores_back_faces_and_entities_without_the_camera_flag()
        {
            // Both walls leave the eye at the full distance of -8. One faces away from the target,
            // and the other lacks the Camera flag.
            Near(new Vector3(0, 0.1f, -8), Eye(CollidingCamera(Wall(false))));
            Near(new Vector3(0, 0.1f, -8), Eye(CollidingCamera(Wall(true, CollisionDetectionType.Ground | CollisionDetectionType.Metope))));
        }

        [Fact]
        public void Triangles_intersect_triangles_and_rays()
        {
            // flat lies in the y = 0 plane. crossing spans y from -1 to 1 at x = 0 and so pierces
            // it. above starts at y = 1 and never reaches it.
            var flat = new Triangle(new Vector3(-1, 0, -1), new Vector3(1, 0, -1), new Vector3(0, 0, 1));
            var crossing = new Triangle(new Vector3(0, -1, 0), new Vector3(0, 1, 0), new Vector3(0, 1, 0.5f));
            var above = new Triangle(new Vector3(0, 1, 0), new Vector3(0, 2, 0), new Vector3(0, 2, 0.5f));
            Assert.True(flat.Intersects(crossing));
            Assert.False(flat.Intersects(above));

            // flat's normal points down (winding), so only a ray from below hits it
            Assert.Equal(-Vector3.Up, flat.Normal);
            float? distance; Vector3? position;
            // A ray starting at y = -3 and going up reaches the plane after 3 units, at (0.2, 0,
            // 0).
            Assert.True(new Ray(new Vector3(0.2f, -3, 0), Vector3.Up).Intersects(flat, out distance, out position));
            Assert.Equal(3f, distance.Value, 4);
            Near(new Vector3(0.2f, 0, 0), position.Value);
            // From above, a downward ray meets the back face and misses. The out distance is set
            // to null on a miss.
            Assert.False(new Ray(new Vector3(0.2f, 3, 0), -Vector3.Up).Intersects(flat, out distance));
            Assert.Null(distance);
            Assert.False(new Ray(new Vector3(0.2f, 3, 0), Vector3.Up).Intersects(flat, out distance)); // behind the origin
        }

        [Fact]
        public void World_ray_in_object_space_keeps_world_distances()
        {
            // In XNA's row-vector order the scale applies first, then the translation. The world
            // origin (10, -6, 0) therefore maps to ((10 - 10) / 2, -6 / 2, 0) = (0, -3, 0).
            var transform = Matrix.CreateScale(2) * Matrix.CreateTranslation(10, 0, 0);
            var ray = new Ray(new Vector3(10, -6, 0), Vector3.Up).GetObjectSpaceRay(transform);
            Near(new Vector3(0, -3, 0), ray.Position);
            var flat = new Triangle(new Vector3(-1, 0, -1), new Vector3(1, 0, -1), new Vector3(0, 0, 1));
            float? distance;
            Assert.True(ray.Intersects(flat, out distance));
            // The expected 6 is the world distance from y = -6 to the plane, not the object-space
            // 3.
            Assert.Equal(6f, distance.Value, 4);
        }

        [Fact]
        public void Space_bound_spans_the_cells_of_two_points()
        {
            var manager = new EntityManager(new SpaceDescription(64, 64, SpaceType.ThreeDimension));
            // With 64-unit cells and floor division, x 130 gives cell 2 and -1 gives -1, and y -65
            // gives -2 and 10 gives 0. Both z values give 0, and Min and Max take the per-axis
            // extremes of the two cells.
            var bound = manager.GetSpaceBound(new Vector3(130, -65, 5), new Vector3(-1, 10, 63.9f));
            Assert.Equal(new SpaceCell(-1, -2, 0), bound.Min);
            Assert.Equal(new SpaceCell(2, 0, 0), bound.Max);
        }

        static dynamic Record(string level, string name, string position)
        {
            dynamic record = new ExpandoObject();
            record.ModelLevel = level; record.ModelName = name; record.Position = position;
            // The rotation is comma-separated and the scale space-separated, so the parser accepts
            // both separators.
            record.Rotation = "90, 0, 180"; record.Scale = "1 2 3";
            return record;
        }

        [Fact]
        public void Scene_data_is_saved_and_loaded_back()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            try
            {
                var data = new SceneData();
                data.Add("town", Record("level3", "house", "10,300,2"));  // Z-up: XNA (10, 2, -300)
                // A level may also be given as a plain number, which then becomes the units. The
                // tree at x = -1 falls in cell -1.
                data.Add("town", Record("100", "tree", "-1,0,0"));
                data.Save(dir);

                var loaded = new SceneData();
                // Save names the file after the scene key, so "town" is written to town.db.
                loaded.Load(Path.Combine(dir, "town.db"));
                // The house's XNA position (10, 2, -300) in 256-unit cells is cell (0, 0, -2). The
                // level3 record carries 256 units.
                var house = loaded.Get("town", EntityManager.Get(256, 256), new SpaceCell(0, 0, -2)).Single();
                Assert.Equal("house", house.ModelName);
                Assert.Equal(new Vector3(10, 2, -300), house.Position);
                // The degrees (90, 0, 180) come back as radians with the Z-up swap, so 90 stays on
                // X and 180 moves onto Y.
                Near(new Vector3(MathHelper.PiOver2, MathHelper.Pi, 0), house.Rotation);
                Assert.Equal(new Vector3(1, 2, 3), house.Scale);
                Assert.Equal(256, house.Units);
                var tree = loaded.Get("town", EntityManager.Get(100, 100), new SpaceCell(-1, 0, 0)).Single();
                Assert.Equal("tree", tree.ModelName);

                // An empty cell gives null, not an empty sequence.
                Assert.Null(loaded.Get("town", EntityManager.Get(256, 256), new SpaceCell(0, 0, 0)));
                // An unknown level name is rejected with a FormatException.
                Assert.Throws<FormatException>(() => data.Add("town", (object)Record("level9", "x", "0,0,0")));
            }
            finally { Directory.Delete(dir, true); }
        }
    }
}
