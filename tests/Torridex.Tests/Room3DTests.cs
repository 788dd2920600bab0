/*
 * Drives the chamber's 3D room logic without a device. It covers actor input and movement over
 * frames, ground collision on scene triangles, facing, skeletal behaviour played from a skeleton
 * file written on the fly, scene data turned into entities, relayed network moves, snapshot config
 * persistence, gallery notices, and picture frame layout and picking. Each test instance gets its
 * own temporary directory, created in the constructor and deleted in Dispose. Dispose also clears
 * the skeleton paths that one test points at that directory. Step runs frames the way the renderer
 * does, calling InputHandle and then Update at 1/60 s each. Being in a named xUnit collection
 * keeps these tests from running in parallel with others in that collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Torridex.Client;
using Torridex.Renderer;
using Torridex.Service.Data;
using Torridex.SkeletalAnimation;
using Xunit;

// The chamber's 3D room, headless: movement and collision, behaviours on a skeleton, scene data,
// relayed moves and the gallery's frames. Drawing needs a device and is checked by reading.
[Collection("Manager.local_connection_setting")]
public class Room3DTests : IDisposable
{
    /// <summary>
    /// The GUID suffix keeps concurrent or repeated runs from sharing a folder.
    /// </summary>
    readonly string _dir = Path.Combine(Path.GetTempPath(), "room" + Guid.NewGuid().ToString("N"));

    public Room3DTests() { Directory.CreateDirectory(_dir); }

    /// <summary>
    /// The static skeleton paths are reset so later tests never look inside the deleted folder.
    /// </summary>
    public void Dispose() { AppPath.Ske = AppPath.Ski = null; Directory.Delete(_dir, true); }

    // A camera 10 above and 10 behind the origin, looking at it, over a 100 x 100 view.
    static SceneManager Scene()
    {
        var scene = new SceneManager { Width = 100, Height = 100 };
        // A fixed projection and view make a mouse position map to a predictable point on the
        // ground.
        scene.Camera.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 1, 0.1f, 1000);
        scene.Camera.View = Matrix.CreateLookAt(new Vector3(0, 10, 10), Vector3.Zero, Vector3.Up);
        return scene;
    }

    // A ramp y = x / 2 from x = 0 to 10, z from -5 to 5, as a scene entity's collision triangles.
    static void AddRamp(SceneManager scene)
    {
        // The entity is added first and its collision triangles are attached afterwards through
        // ReducedModelData.
        var ramp = scene.AddEntity(new SceneModelData { ModelName = "ramp", Scale = Vector3.One, Units = 64, OwnerId = EntityManager.Get(64, 64) }, null);
        // a and b sit at x = 0, y = 0, and c and d at x = 10, y = 5, so both triangles lie on y =
        // x / 2. They share the diagonal a-c.
        Vector3 a = new Vector3(0, 0, -5), b = new Vector3(0, 0, 5), c = new Vector3(10, 5, 5), d = new Vector3(10, 5, -5);
        ramp.ReducedModelData.TriangleList.Add(new Triangle(a, b, c));
        ramp.ReducedModelData.TriangleList.Add(new Triangle(a, c, d));
    }

    /// <summary>
    /// Only the left button varies; the other buttons are always released.
    /// </summary>
    static MouseState Mouse(int x, int y, bool pressed) =>
        new MouseState(x, y, 0, pressed ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);

    static void Step(Actor actor, SceneManager scene, int frames = 1)
    {
        for (int i = 0; i < frames; i++)
        {
            // Total time advances a second per frame while each frame's elapsed time is 1/60 s.
            // Input is handled before Update so a new mouse state acts within the same frame.
            var time = new GameTime(TimeSpan.FromSeconds(i), TimeSpan.FromSeconds(1 / 60.0));
            actor.InputHandle(time, scene.Camera);
            actor.Update(time, scene.Camera);
        }
    }

    [Fact]
    public void ActorRunsTowardTheMouseStopsOnReleaseAndKeepsInsideTheWalls()
    {
        var scene = Scene();
        var actor = new Actor(new Onliner()) { MouseState = Mouse(99, 60, true) };   // the ground to the right
        Step(actor, scene, 3);
        Assert.True(actor.IsRun());
        Assert.True(actor.Onliner.Position.X > 0.5f);
        Assert.Equal("run", actor.Onliner.CurrentAnimationController.Name);

        actor.MouseState = Mouse(99, 60, false);
        Step(actor, scene);
        var stopped = actor.Onliner.Position;
        // One step after release lets the actor settle. The next five must not move it at all.
        Step(actor, scene, 5);
        Assert.False(actor.IsRun());
        Assert.Equal(stopped, actor.Onliner.Position);
        Assert.Equal("stand", actor.Onliner.CurrentAnimationController.Name);

        actor.MouseState = Mouse(99, 35, true);                                             // far to the right
        Step(actor, scene, 100);
        // Exact equality shows the position is clamped, not merely slowed.
        Assert.Equal(6f, actor.Onliner.Position.X);                                       // the room's wall
    }

    [Fact]
    public void GroundFollowsTheSceneTrianglesStepByStep()
    {
        // A plain scene is enough, since only the ramp's triangles are queried.
        var scene = new SceneManager();
        AddRamp(scene);
        var charactar = new Charactar { Position = new Vector3(1, 0.5f, 0) };
        // The character starts a run movement from its own position at the run behaviour's speed.
        charactar.CurrentMovement = new CharactarMovement(charactar, charactar.Position, CharactarBehavior.run.GetMovementSpeed());
        var last = charactar.Position;
        // The loop runs from 1.2 in 0.2 steps. The 2.41 bound absorbs float accumulation so that
        // 2.4 is still included.
        for (float x = 1.2f; x <= 2.41f; x += 0.2f)
        {
            // Each step keeps the last ground height, so it starts near the surface. The expected
            // ground is x / 2, for example 0.7 at x = 1.4.
            charactar.Position = new Vector3(x, last.Y, 0);
            Assert.Equal(x / 2, charactar.CollisionDetect(scene, ref last).Value.Y, 3);     // not the first hit's height
        }
        charactar.Position = new Vector3(20, last.Y, 0);                                   // off the ramp: no ground
        var before = last;
        // Off the ramp there is no ground, so the result is null and last stays as it was.
        Assert.Null(charactar.CollisionDetect(scene, ref last));
        Assert.Equal(before, last);
    }

    [Fact]
    public void AvatarsAndCreaturesFaceTheHorizontalDirectionTheyAreGiven()
    {
        // Only y is dropped; (3, 0, 4) keeps its length of 5 and is not normalized.
        Assert.Equal(new Vector3(3, 0, 4), new Vector3(3, 2, 4).GetPlaneHorizontalDirection());   // a step's facing (CollisionDetect)

        // SetDirection followed by GetDirection must return UnitX within 0.01 for a creature with
        // a frame, height, host map and four handle points whose spines point up.
        var creature = new Creature { Frame = Matrix.CreateTranslation(10, 0, 0), Height = 1700, HostMap = new CreatureMap() };
        for (int i = 0; i < 4; i++) creature.HandlePoints.Add(new CreatureHandlePoint { SpineDirection = Vector3.Up });
        creature.SetDirection(Vector3.UnitX);
        Assert.Equal(Vector3.UnitX, creature.GetDirection(), new Near(1e-2f));
    }

    [Fact]
    public void ActorClimbsTheRampItRunsOn()
    {
        var scene = Scene();
        AddRamp(scene);
        var actor = new Actor(new Onliner()) { MouseState = Mouse(99, 60, true) };
        // The actor starts on the ramp at x = 1, where its height 0.5 is 1 / 2.
        actor.Onliner.Matrix = Matrix.CreateTranslation(1, 0.5f, 0);
        Step(actor, scene, 10);
        var p = actor.Onliner.Position;
        Assert.True(p.X > 2);
        // Precision 1 allows for the step lag; the height must still track x / 2.
        Assert.Equal(p.X / 2, p.Y, 1);
    }

    // A one-bone-arm skeleton "male" with clips "stand" (still) and "hello" (raises the arm to y = 3).
    void WriteSkeleton()
    {
        // The file is written in this order: the skeleton name, two bones (the root at the origin
        // and the arm one unit up), two matrices, the parent list, the bone names and then two
        // clips.
        Directory.CreateDirectory(Path.Combine(_dir, "male"));
        using (var w = new BinaryWriter(File.Create(Path.Combine(_dir, "male.ske"))))
        {
            w.Write("male");
            Bones(w, Vector3.Zero, Vector3.Up);
            w.Write(2);
            foreach (var m in new[] { Matrix.Identity, Matrix.CreateTranslation(0, -1, 0) })
                foreach (float f in Matrix.ToFloatArray(m)) w.Write(f);
            // This is the parent list. Its count is 2, the root's parent is -1 and the arm's
            // parent is index 0.
            w.Write(2); w.Write(-1); w.Write(0);
            w.Write(2); w.Write("root"); w.Write("arm");
            w.Write(2); Clip(w, "stand", Vector3.Up, Vector3.Up); Clip(w, "hello", Vector3.Up, new Vector3(0, 3, 0));
        }
    }

    /// <summary>
    /// Each bone is written as the identity quaternion (x, y, z, w), a unit scale, then its
    /// translation.
    /// </summary>
    static void Bones(BinaryWriter w, params Vector3[] ts)
    {
        w.Write(ts.Length);
        foreach (Vector3 t in ts)
        {
            w.Write(0f); w.Write(0f); w.Write(0f); w.Write(1f);
            w.Write(1f); w.Write(1f); w.Write(1f);
            w.Write(t.X); w.Write(t.Y); w.Write(t.Z);
        }
    }

    static void Clip(BinaryWriter w, string name, Vector3 a0, Vector3 a1)
    {
        w.Write(name);
        // There are two keyframes, each a one-bone pose followed by its time of 0 or 1000, and
        // then the skeleton name and a clip length of 1000.
        w.Write(2);
        Bones(w, a0); w.Write(0f);
        Bones(w, a1); w.Write(1000f);
        w.Write(1); w.Write(1);
        w.Write("male");
        w.Write(1000f);
    }

    [Fact]
    public void BehaviourPlaysOnTheAvatarsSkeleton()
    {
        WriteSkeleton();
        // Both paths point at the temporary folder, so loading finds male.ske and its male
        // subfolder.
        AppPath.Ske = AppPath.Ski = _dir;
        var sam = new SkeletalAnimationManager(null, null);
        var onliner = new Onliner { AnimationManager = sam };
        onliner.Load(BitConverter.ToInt64(new byte[] { 0, 0, 0, 1, 0, 0, 0, 0 }, 0));       // male; its skins are art, absent here
        Assert.NotNull(onliner.Animation);
        Assert.Equal("stand", onliner.CurrentAnimationController.Name);

        onliner.PlayBehavior(CharactarBehavior.hello);
        var player = sam.Animator.GetPlayers()[0];
        var (actor, scene) = (new Actor(onliner), Scene());                                // one's own avatar, frames as the renderer runs them
        // The actor's update has zero elapsed time. The onliner's two 250 ms updates advance the
        // 1000 ms clip half way.
        foreach (int s in new[] { 100, 101 })
        {
            actor.Update(new GameTime(TimeSpan.FromSeconds(s), TimeSpan.Zero), scene.Camera);
            onliner.Update(new GameTime(TimeSpan.FromSeconds(s), TimeSpan.FromMilliseconds(250)), scene.Camera);
        }
        Assert.Equal("hello", onliner.CurrentAnimationController.ReplayOnCompletion);
        // Skin transform 1 belongs to the arm, the second bone written.
        Assert.True(player.SkinTransforms[1].Translation.Y > 0.5f);                       // the arm is raised
    }

    [Fact]
    public void ChannelSceneDataBecomesEntitiesByOwnerAndCell()
    {
        var level = new SceneLevelData();
        level.Add(new SceneModelData { ModelName = "hall", Position = new Vector3(1, 0, 2), Rotation = new Vector3(0, MathHelper.PiOver2, 0), Scale = new Vector3(2), Units = 64, OwnerId = EntityManager.Get(64, 64) });
        // The lamp at x = 100 lands in 64-unit cell 1 and the hall in cell 0, which gives the two
        // cells checked below.
        level.Add(new SceneModelData { ModelName = "lamp", Position = new Vector3(100, 0, 0), Rotation = Vector3.Zero, Scale = Vector3.One, Units = 64, OwnerId = EntityManager.Get(64, 64) });
        level.Save(Path.Combine(_dir, "scene0.db"));

        var data = new SceneData();
        data.Load(Path.Combine(_dir, "scene0.db"));
        var scene = new SceneManager();
        // Loading keys the content by file name, so scene0.db appears as "scene0".
        foreach (var owner in data.Content["scene0"].Content)
            foreach (var cell in owner.Value.Content.Values)
                foreach (var smd in cell) scene.AddEntity(smd, null);

        Assert.Equal(2, scene.Root.Children.Count());
        Assert.Equal(2, scene.Emcd[EntityManager.Get(64, 64)].Space.Cells.Count);
        var hall = scene.Root.Children.Single(e => e.Position.X == 1);
        // A yaw of π/2 turns +X onto -Z, and the scale of 2 doubles it. Subtracting the position
        // leaves (0, 0, -2).
        Assert.Equal(new Vector3(0, 0, -2), Vector3.Transform(Vector3.UnitX, hall.Transform) - hall.Position, new Near());   // scaled 2, turned a quarter
    }

    class Near(float d = 1e-4f) : System.Collections.Generic.IEqualityComparer<Vector3>
    {
        public bool Equals(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < d;
        /// <summary>
        /// A constant hash forces every comparison through Equals, so vectors within the tolerance
        /// count as equal.
        /// </summary>
        public int GetHashCode(Vector3 v) => 0;
    }

    [Fact]
    public void RelayedMoveIsParsedAndWalksTheOnliner()
    {
        Manager.m.configuration.SharedKey = 0;
        object[] move = null;
        // The handler keeps only the arguments of a SendActorBehavior success.
        Action<SuccessOperationType, object[]> handler = (type, args) => { if (type == SuccessOperationType.SendActorBehavior) move = args; };
        Net.SuccessOperation += handler;
        try
        {
            // The payload holds two ints (7 and 42), the behaviour and a target (1, 0, 0). Then
            // comes a flag, set true, followed by a second float triple.
            NetTests.Run(new Net(), int.MaxValue, NetTests.Frame(0, (ushort)ModuleType.SENDACTORBEHAVIOR, w =>
            {
                w.Write(7); w.Write(42); w.Write((int)CharactarBehavior.walk);
                w.Write(1f); w.Write(0f); w.Write(0f);
                w.Write(true); w.Write(1f); w.Write(0f); w.Write(0f);
            }));
        }
        finally { Net.SuccessOperation -= handler; }

        Assert.Equal(new object[] { 7, 42, CharactarBehavior.walk }, move.Take(3));
        var onliner = new Onliner { Id = 42 };
        // The casts show the parsed layout: args[3] is a Float3 and args[4] a nullable Float3.
        onliner.ApplyMovement((CharactarBehavior)move[2], (Float3)move[3], (Float3?)move[4]);
        // Thirty updates must end the walk exactly on the target.
        for (int i = 0; i < 30; i++) onliner.Update(new GameTime(), null);
        Assert.Equal(new Vector3(1, 0, 0), onliner.Position);
        Assert.Equal("walk", onliner.CurrentAnimationController.Name);

        // A behaviour that does not move clears the current movement while still switching the
        // animation.
        onliner.ApplyMovement(CharactarBehavior.hello, Float3.Value(1, 0, 0), null);
        Assert.Null(onliner.CurrentMovement);
        Assert.Equal("hello", onliner.CurrentAnimationController.Name);
    }

    [Fact]
    public void SnapshotDayIsKeptInTheAccountFolderAndReadAtSignIn()
    {
        var user = AppPath.User;
        AppPath.User = _dir;
        try
        {
            // A click from yesterday must not count as today's after a save and load.
            StressChamberSnapshotConfig.Instance = new StressChamberSnapshotConfig { ClickDate = DateTime.Now.AddDays(-1) };
            StressChamberSnapshotConfig.Save();
            StressChamberSnapshotConfig.Load();
            Assert.False(StressChamberSnapshotConfig.IsSameDayClick());
            StressChamberSnapshotConfig.Instance.ClickDate = DateTime.Now;
            StressChamberSnapshotConfig.Save();
            // Clearing Instance makes Load read the saved file rather than keep the object in
            // memory.
            StressChamberSnapshotConfig.Instance = null;
            StressChamberSnapshotConfig.Load();
            Assert.True(StressChamberSnapshotConfig.IsSameDayClick());
        }
        finally { AppPath.User = user; StressChamberSnapshotConfig.Instance = null; }
    }

    [Fact]
    public void DeletedGalleryPictureReachesTheOpenChamber()
    {
        Manager.m.configuration.SharedKey = 0;
        // CurrentChamber is a shared singleton, so its id and channel are saved here and restored
        // in finally.
        var current = GlobalDataSingleton.GetInstance().CurrentChamber;
        var (id, channel) = (current.Id, current.ChannelId);
        (current.Id, current.ChannelId) = (5, 2);
        var cd = new ChamberData { Id = 5 };
        (int, int)? deleted = null;
        cd.PrivateEventHandler.GalleryPictureDeleted += (channelId, number) => deleted = (channelId, number);
        ChamberManager.ChamberDataList.Add(5, cd);
        var told = new System.Threading.ManualResetEventSlim();                              // Net's notice comes from a task
        Action<uint, string> notice = (code, text) => { if (text == Constants.CHAMBER_DELETED) told.Set(); };
        Net.SystemMessageRaised += notice;
        try
        {
            // The frame carries picture number 7. The wait allows up to 5 seconds for the notice.
            NetTests.Run(new Net(), int.MaxValue, NetTests.Frame(0, (ushort)ModuleType.DELETE_GP, w => w.Write(7)));
            Assert.True(told.Wait(5000));
        }
        finally { Net.SystemMessageRaised -= notice; ChamberManager.ChamberDataList.Remove(5); (current.Id, current.ChannelId) = (id, channel); }
        // Channel 2 comes from the current chamber and 7 from the frame.
        Assert.Equal((2, 7), deleted);
    }

    [Fact]
    public void FramePictureLeavesItsFileFreeForTheNextPicture()
    {
        var chamber = AppPath.Chamber;
        AppPath.Chamber = _dir;
        try
        {
            var file = Path.Combine(_dir, "0_7.png");
            File.WriteAllText(file, "first");
            File.WriteAllText(Path.Combine(_dir, "next.png"), "second");
            // The stream is opened before the overwrite below, and it must still read the old
            // content.
            using (var stream = ChamberRenderer.GetTextureStream(new GallerySceneAsset { Object = "0_7", SpecialGallery = new SpecialGallery { HasImage = true } }))
            {
                File.Copy(Path.Combine(_dir, "next.png"), file, true);                           // SetPicture's copy while the frame holds its picture
                Assert.Equal("first", new StreamReader(stream).ReadToEnd());
            }
        }
        finally { AppPath.Chamber = chamber; }
    }

    // A frame of the gallery as the renderer places it (its device-side parts are not made here).
    static PictureFrame Frame(Tuple<Vector3, Vector3> layout)
    {
        // The constructor is skipped, and the private _data and _transform fields are set by
        // reflection instead.
        var pf = (PictureFrame)RuntimeHelpers.GetUninitializedObject(typeof(PictureFrame));
        var data = new PictureFrameData(4, 3, 0.1f);
        typeof(PictureFrame).GetField("_data", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(pf, data);
        typeof(PictureFrame).GetField("_transform", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(pf, Matrix.Identity);
        pf.Position = layout.Item1;
        pf.Rotation = layout.Item2;
        pf.Transform = Matrix.CreateFromYawPitchRoll(pf.Rotation.Y, pf.Rotation.X, pf.Rotation.Z);
        // ApplyTransform runs last, after Position, Rotation and Transform are all set.
        pf.ApplyTransform();
        return pf;
    }

    [Fact]
    public void GalleryFramesAreLaidOutFromTheirDataAndTheNearestIsPicked()
    {
        // The application path is set so that the resource manager finds SpecialGalleryData.xml
        // beside the test binaries.
        GApp.ApplicationPath = AppDomain.CurrentDomain.BaseDirectory;
        var gallery = VResourceManager.Load<XmlData.SpecialGalleryData>("SpecialGalleryData.xml");
        // Index 26 has no layout and gives null.
        Assert.Null(ChamberRenderer.GetPictureFrameLayout(gallery, 0, 26));
        var first = ChamberRenderer.GetPictureFrameLayout(gallery, 0, 1);
        Assert.Equal(new Vector3(-10, 2, -20), first.Item1);

        var turned = Frame(Tuple.Create(new Vector3(0, 0, -5), new Vector3(0, MathHelper.PiOver2, 0)));
        Assert.Equal(new Vector3(0, 0, -5), turned.Position);                                // the turn keeps the place
        // A quarter turn moves the frame's 4-unit extent onto Z.
        Assert.True(turned.Aabb.Max.Z - turned.Aabb.Min.Z > 3.9f);                           // and turns the frame
        var near = Frame(first);
        var far = Frame(Tuple.Create(new Vector3(-10, 2, -40), Vector3.Zero));
        // The ray runs from z = 0 along -Z through both frames, the near one 20 units away and the
        // far one 40.
        var ray = new Ray(new Vector3(-10, 2, 0), Vector3.Forward);
        float? nearest = null;
        near.PickDetection(ray, ref nearest);
        var atNear = nearest;
        // A farther hit must leave the smaller distance in nearest.
        far.PickDetection(ray, ref nearest);
        Assert.Equal(atNear, nearest);
        // The range leaves room for the frame's depth in front of the 20-unit plane.
        Assert.InRange(nearest.Value, 19.9f, 20f);
    }
}
