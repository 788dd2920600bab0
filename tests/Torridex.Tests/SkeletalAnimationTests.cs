/*
 * Writes a two-bone skeleton file with one embedded clip into a fresh temporary folder, loads it
 * through SA, and checks where the arm ends up after Update at chosen game times. Arm is the only
 * probe: it updates with an absolute time and a root translation, then reads the arm's skin
 * transform from the manager's first player. Extra clips go into the "hero" subfolder as .ani
 * files through WriteAni. Each test gets a new folder from the constructor, and Dispose deletes
 * it.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Torridex.SkeletalAnimation;
using Torridex.SkeletalAnimation.Content;
using Xunit;
using SA = Torridex.SkeletalAnimation.SkeletalAnimation;

namespace Torridex.Tests
{
    // Two bones: root at the origin, arm one unit above it. "lift" (embedded, 1000 ms) raises the arm
    // from y=1 to y=3; its first key is the bind pose, so it fades in at once.
    public class SkeletalAnimationTests : IDisposable
    {
        /// <summary>
        /// The GUID makes the folder unique to each test instance, so runs in parallel never share
        /// files.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "skel" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// _sa is given this manager in Load, and Arm reads the players back from the same manager.
        /// </summary>
        readonly SkeletalAnimationManager _sam = new SkeletalAnimationManager(null, null);
        SA _sa;

        public SkeletalAnimationTests()
        {
            // WriteAni writes external clips into this subfolder.
            Directory.CreateDirectory(Path.Combine(_dir, "hero"));
            // Layout order is name, bind pose, inverse bind matrices, parent indices, bone names,
            // then embedded clips, with every list prefixed by its count.
            using (var w = new BinaryWriter(File.Create(Path.Combine(_dir, "hero.ske"))))
            {
                w.Write("hero");
                Bones(w, Vector3.Zero, Vector3.Up);          // bind pose
                w.Write(2);                                  // inverse bind pose
                // The arm's inverse bind cancels its one-unit rise, so the bind pose gives a zero
                // skin translation.
                Mat(w, Matrix.Identity); Mat(w, Matrix.CreateTranslation(0, -1, 0));
                // The root's parent is -1 and the arm's parent is bone 0.
                w.Write(2); w.Write(-1); w.Write(0);         // parents
                w.Write(2); w.Write("root"); w.Write("arm");
                w.Write(1); Clip(w, "lift", "hero", 1000, Vector3.Up, new Vector3(0, 3, 0));
            }
        }

        public void Dispose() { Directory.Delete(_dir, true); }

        /// <summary>
        /// Each bone is written as an identity quaternion (x, y, z, w), unit scale and the given
        /// translation.
        /// </summary>
        static void Bones(BinaryWriter w, params Vector3[] ts)
        {
            w.Write(ts.Length);
            foreach (Vector3 t in ts)
            {
                w.Write(0f); w.Write(0f); w.Write(0f); w.Write(1f);   // rotation
                w.Write(1f); w.Write(1f); w.Write(1f);                // scale
                w.Write(t.X); w.Write(t.Y); w.Write(t.Z);             // translation
            }
        }

        /// <summary>
        /// Writes all 16 elements, in the order ToFloatArray gives.
        /// </summary>
        static void Mat(BinaryWriter w, Matrix m) { foreach (float f in Matrix.ToFloatArray(m)) w.Write(f); }

        // A clip moving the arm only, from a0 at 0 ms to a1 at the end.
        static void Clip(BinaryWriter w, string name, string skeleton, float ms, Vector3 a0, Vector3 a1)
        {
            // There are two keys: a one-bone pose at 0 ms and one at ms, then the bone list, the
            // skeleton name and the duration.
            w.Write(name);
            w.Write(2);
            Bones(w, a0); w.Write(0f);
            Bones(w, a1); w.Write(ms);
            w.Write(1); w.Write(1);                          // bone indices: arm
            // UnknownOrForeignActionIsIgnored changes this name to "other".
            w.Write(skeleton);
            w.Write(ms);
        }

        void WriteAni(string name, string skeleton, Vector3 a0, Vector3 a1)
        {
            // File.Create truncates an existing file, so writing the same name again replaces the
            // clip.
            using (var w = new BinaryWriter(File.Create(Path.Combine(_dir, "hero", name + ".ani"))))
                Clip(w, name, skeleton, 1000, a0, a1);
        }

        void Load() { _sa = new SA(_sam, Path.Combine(_dir, "hero.ske")); }

        // Arm position through the skin matrix (inverse bind x world): bind pose gives zero.
        Vector3 Arm(double ms, float rootX = 0)
        {
            // Elapsed time is zero and total time is absolute, so calls must go forward in time.
            // Example: lift at 900 ms puts the arm at y=2.8, which gives a skin translation of
            // 1.8.
            _sa.Update(new GameTime(TimeSpan.FromMilliseconds(ms), TimeSpan.Zero), Matrix.CreateTranslation(rootX, 0, 0));
            return _sam.Animator.GetPlayers()[0].SkinTransforms[1].Translation;
        }

        static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 1e-4f, "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void SkeletonFileLoadsAndFollowsRootTransform()
        {
            Load();
            // Asks for the embedded clip by name without playing it.
            Assert.Equal(1000f, _sa.GetActionDurationTime("lift"));
            Near(Vector3.Zero, Arm(0));
            // Nothing is playing, so the arm stays in bind pose and the skin matrix only carries
            // the root shift of 5 on x.
            Near(new Vector3(5, 0, 0), Arm(10, 5));
        }

        [Fact]
        public void HigherLayerBlendsOverLowerLayer()
        {
            WriteAni("point", "hero", new Vector3(2, 1, 0), new Vector3(2, 1, 0)); // 2 units from bind: 800 ms fade
            Load();
            _sa.Play("lift", ActionRunMode.Circle, 0, 1);
            // At 500 ms lift is half done: y=2, minus the bind height of 1.
            Near(new Vector3(0, 1, 0), Arm(500));
            // This plays on layer 1 over lift on layer 0. By 900 ms, 400 of its 800 ms fade have
            // passed, so it has half weight.
            _sa.Play("point", ActionRunMode.OnceNoReset, 1, 1);
            Near(new Vector3(1, 0.9f, 0), Arm(900));         // half way from lift's (0,2.8,0) to (2,1,0)
            // The fade is over by 1500 ms, so the arm is fully at (2,1,0).
            Near(new Vector3(2, 0, 0), Arm(1500));
        }

        [Theory]
        [InlineData(ActionRunMode.Circle, 1f, 2.8f, 1.2f, 1.5f)]        // wraps
        [InlineData(ActionRunMode.DelayCircle, 1f, 2.8f, 3f, 1.1f)]     // holds the end, then loops
        [InlineData(ActionRunMode.OnceNoReset, 2f, 3f, 3f, 3f)]         // twice as fast: ends at 500 ms and holds
        [InlineData(ActionRunMode.OnceReset, 1f, 2.8f, 2.75f, 1f)]      // fades back to rest over 800 ms from its end
        public void RunModes(ActionRunMode mode, float speed, float y900, float y1100, float y2250)
        {
            Load();
            // The expected y values subtract 1 for the bind height. For OnceReset at 1100 ms, 100
            // of 800 ms of fade give 3 - 2*(100/800) = 2.75.
            _sa.Play("lift", mode, 0, speed);
            Near(new Vector3(0, y900 - 1, 0), Arm(900));
            Near(new Vector3(0, y1100 - 1, 0), Arm(1100));
            Near(new Vector3(0, y2250 - 1, 0), Arm(2250));
        }

        [Fact]
        public void ChangingTimeScaleKeepsThePlaceInTheClip()
        {
            Load();
            _sa.Play("lift", ActionRunMode.Circle, 0, 1);
            Near(new Vector3(0, 1, 0), Arm(500));
            ActionControl action = _sam.Animator.GetPlayers()[0].GetActions()[0];
            // Before the update at 1000 ms the clip is at 1000 of 2000 ms. After 500 more it is at
            // 1500/2000, so y=2.5.
            action.ChangeTimeScale(2);                       // half way: 1000 of 2000 ms
            Near(new Vector3(0, 1.5f, 0), Arm(1000));
            action.ChangeTimeControl(1, 0, 0);               // 750 of 1000 ms
            // 750 + 100 = 850 of 1000 ms, so y=2.7.
            Near(new Vector3(0, 1.7f, 0), Arm(1100));
            action.ChangeTimeScale(0);
            Near(Vector3.Zero, Arm(1200));
            action.ChangeTimeScale(1);
            Near(new Vector3(0, 0.5f, 0), Arm(1450));
        }

        [Fact]
        public void BoneTransformRebuildsTheMatrixItWasSplitFrom()
        {
            // Non-uniform scale, a Z rotation and a translation, so every part of the split is
            // checked.
            Matrix m = Matrix.CreateScale(1, 2, 3) * Matrix.CreateRotationZ(0.5f) * Matrix.CreateTranslation(4, 5, 6);
            BoneTransform bt;
            // CreateFormMatrix reports success through its return value.
            Assert.True(BoneTransform.CreateFormMatrix(m, out bt));
            float[] expected = Matrix.ToFloatArray(m), actual = Matrix.ToFloatArray(BoneTransform.ToMatrix(bt));
            for (int i = 0; i < 16; i++) Assert.True(Math.Abs(expected[i] - actual[i]) < 1e-4f, "element " + i);
        }

        [Fact]
        public void ExternalClipIsReadAgainAfterItIsReleased()
        {
            WriteAni("wave", "hero", Vector3.Up, new Vector3(0, 5, 0));
            Load();
            Assert.Equal(1000f, _sa.GetActionDurationTime("wave")); // a duration query takes no lasting use
            _sa.Play("wave", ActionRunMode.OnceReset, 0, 1);
            Near(new Vector3(0, 2, 0), Arm(500));
            // The end pose (0,5) is 4 units from bind. At the 400 ms per unit that the fades here
            // follow, that is 1600 ms, over by 2600 ms.
            Arm(1100); Arm(2800);                            // ends, fades out (1600 ms), released
            Assert.Equal(0, _sam.Animator.GetPlayers()[0].GetActions().Count);
            WriteAni("wave", "hero", Vector3.Up, new Vector3(0, 9, 0));
            _sa.Play("wave", ActionRunMode.OnceReset, 0, 1);
            // 500 ms into the rewritten clip gives y = 1 + 8*0.5 = 5, so the new file content is
            // used.
            Near(new Vector3(0, 4, 0), Arm(3300));
        }

        [Fact]
        public void UnknownOrForeignActionIsIgnored()
        {
            WriteAni("alien", "other", Vector3.Up, new Vector3(0, 5, 0));
            Load();
            // An unknown name reports a duration of zero.
            Assert.Equal(0f, _sa.GetActionDurationTime("nosuch"));
            _sa.Play("nosuch", ActionRunMode.Circle, 0, 1);
            _sa.Play("alien", ActionRunMode.Circle, 0, 1);
            // Neither Play call adds an action, so the arm stays in bind pose.
            Near(Vector3.Zero, Arm(500));
            Assert.Equal(0, _sam.Animator.GetPlayers()[0].GetActions().Count);
        }
    }
}
