using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.ObjectModel;


namespace Torridex.SkeletalAnimation.Content
{
    /// <summary>
    /// ID starts as an empty string and animations as an empty collection, so a skeleton built
    /// without a file read has no null id or list.
    /// </summary>
    [Serializable]
    public class SkeletonContent
    {
        public string ID = "";
        public BoneTransform[] bind_pose;
        public Matrix[] inv_bind_pose;
        public int[] parent_indices;
        public string[] bone_names;

        public AnimationContentCollection animations
            = new AnimationContentCollection();
    }


    [Serializable]
    public class Keyframe
    {
        private BoneTransform[] _transform;
        private float _time;

        /// <summary> transforms for each bone at the key frame </summary>
        public BoneTransform[] Transforms
        {
            get { return _transform; }
            private set { _transform = value; }
        }
        
        /// <summary> time of the key frame </summary>
        public float Time
        {
            get { return _time; }
            private set { _time = value; }
        }
        /// <param name="transform_count"> bone count </param>
        public Keyframe(float Time,int transform_count)
        {
            Transforms = new BoneTransform[transform_count];
            this.Time = Time;
        }
        /// <param name="time"> time of the key frame</param>
        public Keyframe(float time, BoneTransform[] transforms)
        {
            Time = time;
            Transforms = transforms;
        } 
        /// <param name="transform">the bone transform</param>
        /// <param name="index">the index of the bone</param>
        public void SetTransform(BoneTransform transform,int index)
        {
            Transforms[index] = transform;
        }
    }
    
    [Serializable]
    public class AnimationContent
    {
        private Keyframe[] _keyframes;
        private int[] _bone_indics;
        private string _parentSKeID;
        private string _name;
        private float _durationTime;

        /// <summary> the animation key frame list </summary>
        public Keyframe[] Keyframes
        {
            get { return _keyframes; }
            private set { _keyframes = value; }
        }

        /// <summary> indices of bones which this aniamtion influence</summary>
        public int[] BoneIndics
        {
            get { return _bone_indics; }
            private set { _bone_indics = value; }
        }
        
        /// <summary> the skeleton ID this animation belong to </summary>
        public string ParentSkeID
        {
            get { return _parentSKeID; }
            private set { _parentSKeID = value; }
        }
        public string AnimationName
        {
            get { return _name; }
            private set { _name = value; }
        }
        public float DurationTime
        {
            get { return _durationTime; }
            private set { _durationTime = value; }
        }

        public AnimationContent(string animation_name,
            Keyframe[] key_frames,
          int[] bone_indices,
          float duration_time)
        {
            AnimationName = animation_name;
            Keyframes = key_frames;
            BoneIndics = bone_indices;
            DurationTime = duration_time;
            // Starts empty; the file reader fills it by calling SetParentSkeID.
            ParentSkeID = "";
        }
        /// <param name="parent_id">the skeleton ID this animation belong to </param>
        public void SetParentSkeID(string parent_id)
        {
            ParentSkeID = parent_id;
        }
    }

    [Serializable]
    public class AnimationContentCollection :
        Collection<AnimationContent>
    {
        public void ResetItem(int index,AnimationContent ani)
        {
            SetItem(index, ani);
        }
    }

    [Serializable]
    public struct BoneTransform
    {
        public Quaternion Rotation;
        public Vector3 Scale;
        public Vector3 Translation;

        /// <summary>
        /// Rotation uses spherical interpolation while scale and translation are linear; amount 0
        /// gives transform1 and 1 gives transform2.
        /// </summary>
        public static BoneTransform Lerp(BoneTransform transform1,
           BoneTransform transform2, float amount)
        {
            BoneTransform result;

            result.Rotation = Quaternion.Slerp(transform1.Rotation,
                                               transform2.Rotation, amount);

            result.Scale = Vector3.Lerp(transform1.Scale,
                                        transform2.Scale, amount);

            result.Translation = Vector3.Lerp(transform1.Translation,
                                              transform2.Translation, amount);

            return result;
        }

        /// <summary>
        /// Returns false when Decompose cannot split the matrix, for example with zero scale; bt is
        /// still assigned in that case.
        /// </summary>
        public static bool CreateFormMatrix(Matrix matrix
            , out BoneTransform bt)
        {
            return matrix.Decompose(out bt.Scale
                , out bt.Rotation
                , out bt.Translation);
        }

        public static Matrix ToMatrix(BoneTransform bone_transform)
        {
            Quaternion bone_q = bone_transform.Rotation;
            Vector3 bone_t = bone_transform.Translation;
            Vector3 bone_s = bone_transform.Scale;


            // Scale is applied before rotation in this product, as Decompose splits it, and the
            // translation is then written straight into the fourth row rather than multiplied in.
            Matrix result = Matrix.CreateScale(bone_s) *  
                Matrix.CreateFromQuaternion(bone_q);
            result.M41 = bone_t.X;
            result.M42 = bone_t.Y;
            result.M43 = bone_t.Z;
            return result;
        }
    }

}
