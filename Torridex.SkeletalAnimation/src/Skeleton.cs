/*
 * Reads a binary skeleton file, found relative to the application base directory, into a Skeleton
 * that holds bind poses, inverse bind poses, parent indices, a bone-name-to-index map and the
 * animations embedded in that file. Animations are served by name: embedded ones first, otherwise
 * a separate animation file under ani_folder_path is loaded, checked against the skeleton name and
 * cached with a use count. Each external animation handed out should later go back through
 * RecycleAnimation. When its count reaches zero it moves from the active cache to a short reuse
 * list. SrcID and Counter let a shared manager track the skeleton itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using Torridex.SkeletalAnimation.Content;

using System.IO;


namespace Torridex.SkeletalAnimation
{
    /// <summary>
    /// Bind pose, hierarchy and animations of one skeleton, shared through SourceManager by id.
    /// </summary>
    public class Skeleton : ISrcManager
    {
        /// <summary>
        /// Taken from the content's ID and compared with each external animation's skeleton name
        /// before that animation is accepted.
        /// </summary>
        string _skeletonName;

        /// <summary>
        /// One entry per bone, so its length defines BoneCount.
        /// </summary>
        BoneTransform[] _bindPoses;

        int[] _parentIndices;

        Matrix[] _inverseBindPoses;

        /// <summary>
        /// Filled in bone_names order, so each value is that name's position in the file.
        /// </summary>
        Dictionary<string, int> _boneIndices = new Dictionary<string, int>();

        /// <summary>
        /// Embedded animations keyed by name; entries are added only at load and never removed.
        /// </summary>
        Dictionary<string, Animation> _animationDic = new Dictionary<string, Animation>();

        /// <summary>
        /// External animations currently handed out, keyed by name, each with a count above zero.
        /// </summary>
        Dictionary<string, Animation> _exAnimationDic = new Dictionary<string, Animation>();

        /// <summary>
        /// Released external animations, newest at index 0, trimmed to MaxUnuseAniCount entries.
        /// </summary>
        List<Animation> _exAniRecList = new List<Animation>();

        /// <summary>
        /// Joined with the animation name and Animator.AnimationExt to form an external animation
        /// path; it must be non-null before any lookup misses the embedded table, since
        /// Path.Combine rejects null.
        /// </summary>
        internal string ani_folder_path;

        /// <summary>
        /// At most this many released external animations stay in the reuse list.
        /// </summary>
        readonly int MaxUnuseAniCount = 2;

        #region Ctor

        /// <summary>
        /// Private, so instances come only from LoadSkeleton.
        /// </summary>
        private Skeleton() { }

        /// <summary>
        /// The animator argument is not read here; src_id is resolved against the application base
        /// directory.
        /// </summary>
        internal static Skeleton LoadSkeleton(string src_id, Animator animator)
        {
            SkeletonContent skeletonContent = null;
            try
            {
                // Any failure while reading yields null, which SourceManager would then cache.
                using (FileStream stream = File.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, src_id), FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    using (BinaryReader reader = new BinaryReader(stream))
                    {
                        skeletonContent = reader.ReadSkeletonContent();
                    }
                }
            }
            catch
            {
                return null;
            }

            Skeleton ske = new Skeleton();

            #region Set Skeleton
            ske._skeletonName = skeletonContent.ID;
            // The content arrays are stored by reference, so the skeleton and its content share
            // the same arrays.
            ske._bindPoses = skeletonContent.bind_pose;
            ske._inverseBindPoses = skeletonContent.inv_bind_pose;
            ske._parentIndices = skeletonContent.parent_indices;
            System.Console.WriteLine("loadSkeleton");
            #endregion
            // Kept as SrcID, the key a shared manager uses to find and release this skeleton.
            ske._src_id = src_id;
            #region Set Animations
            Dictionary<string, Animation> animation_dic = ske._animationDic;
            // Embedded animation names must be unique; a duplicate makes Dictionary.Add throw.
            foreach (AnimationContent animation_content in skeletonContent.animations)
            {
                Animation animation = BuildAnimation(animation_content);
                animation_dic.Add(animation.Name, animation);
            }
            #endregion

            #region Set BoneDictory
            Dictionary<string, int> bone_indics = ske._boneIndices;
            // Bone index is the position in bone_names; a repeated name throws.
            foreach (string name in skeletonContent.bone_names)
            {
                bone_indics.Add(name, bone_indics.Count);
            }
            #endregion

            return ske;
        }

        /// <summary>
        /// Only IOException is caught and turned into null; other read failures propagate to the
        /// caller.
        /// </summary>
        internal static Animation LoadAnimation(string src_id)
        {
            AnimationContent animation_content = null;
            try
            {
                using (FileStream stream = File.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, src_id), FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    using (BinaryReader reader = new BinaryReader(stream))
                    {
                        animation_content = reader.ReadAnimationContent();
                    }
                }
            }
            catch (IOException){ return null; }

            return new Animation(animation_content.AnimationName,
                animation_content.ParentSkeID,
                animation_content.DurationTime,
                animation_content.Keyframes,
                animation_content.BoneIndics);
        }

        /// <summary>
        /// Builds an animation with the same field mapping as LoadAnimation, for content that has
        /// already been read.
        /// </summary>
        internal static Animation BuildAnimation(AnimationContent src)
        {
            return new Animation(src.AnimationName,
                src.ParentSkeID,
                src.DurationTime,
                src.Keyframes,
                src.BoneIndics);
        }

        #endregion
        public string SrcID { get { return _src_id; } }

        int _counter;
        public int Counter { get => _counter; set => _counter = value; }

        /// <summary>
        /// Lists only the embedded animation names; external animations are not included, and the
        /// returned array is a fresh copy of the keys.
        /// </summary>
        public string[] GetAllActionName()
        {
            Dictionary<string, Animation>.KeyCollection tKeys = _animationDic.Keys;
            List<string> names = new List<string>(tKeys.Count);
            foreach (string name in tKeys)
            {
                names.Add(name);
            }
            return names.ToArray();
        }

        public string Name
        {
            get
            {
                return _skeletonName;
            }
        }

        /// <summary>
        /// The result is the bone's position in the file's bone_names list.
        /// </summary>
        public int GetIndexOfBone(string bone_name)
        {
            // Throws KeyNotFoundException for an unknown bone name.
            return _boneIndices[bone_name];
        }

        string _src_id;

        #region Private method

        /// <summary>
        /// Embedded animations are looked up first; only on a miss is a file under ani_folder_path
        /// tried.
        /// </summary>
        internal Animation GetAnimation(string AnimationName)
        {
            Animation ani = GetFormAnimationDic(AnimationName);
            if (null == ani)
            {
                ani = GetExAnimation(AnimationName);
            }
            return ani;
        }

        /// <summary>
        /// A counter of -1 marks an animation that is never released.
        /// </summary>
        internal void RecycleAnimation(Animation ani)
        {
            if (-1 == ani.Counter)
                return;
            // Example: an animation fetched twice has count 2; the first recycle leaves 1, the
            // second reaches 0 and moves it to the reuse list.
            ani.Counter -= 1;
            if (0 == ani.Counter)
            {
                _exAnimationDic.Remove(ani.Name);

                // Newest release goes to the front, so trimming below drops the oldest.
                _exAniRecList.Insert(0, ani);
            }
            // The trim runs on every call, including calls that did not add an entry.
            if (MaxUnuseAniCount < _exAniRecList.Count)
            {
                // E.g. with three released entries and a limit of two, the third is dropped.
                _exAniRecList.RemoveRange(MaxUnuseAniCount, _exAniRecList.Count - MaxUnuseAniCount);
            }
        }

        private Animation GetFormAnimationDic(string AnimationName)
        {
            Animation ani = null;
            // TryGetValue already yields null on a miss; either way the result is the embedded
            // animation or null.
            if (!_animationDic.TryGetValue(AnimationName, out ani))
            {
                ani = null;
            }
            return ani;
        }

        private Animation GetExAnimation(string AnimationName)
        {
            Animation ani = null;
            if (!_exAnimationDic.TryGetValue(AnimationName, out ani))
            {
                // Loads from disk on a miss; the reuse list is searched only when loading yields
                // null.
                ani = LoadAnimation(Path.Combine(ani_folder_path, AnimationName + Animator.AnimationExt));
                if (null != ani)
                {
                    // An animation made for another skeleton is rejected and not cached.
                    if (_skeletonName != ani.SkeletonName)
                    {
                        return null;
                    }
                    // The count starts at 1 for the caller that triggered the load.
                    ani.Counter = 1;
                    _exAnimationDic.Add(ani.Name, ani);
                    return ani;
                }
                // Reached only when loading returned null; a match gets its count raised but stays
                // in the reuse list and is not put back into _exAnimationDic.
                foreach (Animation ex_ani in _exAniRecList)
                {
                    if (ex_ani.Name == AnimationName)
                    {
                        ex_ani.Counter += 1;
                        return ex_ani;
                    }
                }
            }
            else
            {
                // Each further request for a cached animation adds one, which a matching
                // RecycleAnimation call takes off.
                ani.Counter += 1;
            }
            return ani;
        }

        #endregion

        internal int BoneCount
        {
            get
            {
                return _bindPoses.Length;
            }
        }

        internal BoneTransform[] BindPose
        {
            get
            {
                return _bindPoses;
            }
        }

        /// <summary>
        /// Matrices from the content's inv_bind_pose, returned without copying.
        /// </summary>
        internal Matrix[] InversetBindPose
        {
            get
            {
                return _inverseBindPoses;
            }
        }

        /// <summary>
        /// Taken unchanged from the content's parent_indices and returned without copying.
        /// </summary>
        internal int[] ParentIndices
        {
            get
            {
                return _parentIndices;
            }
        }
    }
}
