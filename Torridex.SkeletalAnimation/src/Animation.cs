/*
 * Holds one skeletal animation as loaded data: its name, the skeleton it belongs to, its duration,
 * its keyframes and the bones they drive. Everything except Counter is set once in the constructor
 * and only read afterwards. SrcID supplies the name as the source id that ISrcManager requires.
 */
using Microsoft.Xna.Framework;
using Torridex.SkeletalAnimation.Content;

namespace Torridex.SkeletalAnimation
{
    /// <summary> 骨骼動畫 </summary>    
    class Animation : ISrcManager
    {
        /// <param name="ske_name">使用骨骼的id</param>
        /// <param name="kes_frames">關鍵幀</param>
        /// <param name="bone_indices">影響的骨骼</param>
        public Animation(string ani_name, string ske_name,
            float duration_time, Keyframe[] kes_frames,
            int[] bone_indices)
        {
            Name = ani_name;
            SkeletonName = ske_name;
            DurationTime = duration_time;
            Keyframes = kes_frames;
            BoneIndics = bone_indices;
            // Counter starts at -1 and changes only through its public setter; nothing in this
            // class reads it.
            Counter = -1;
        }

        /// <summary> 動畫名 </summary>
        public string Name
        {
            get { return _name; }
            private set { _name = value; }
        }
        
        /// <summary> 使用骨骼的id </summary>
        public string SkeletonName
        {
            get { return _skeleton_name; }
            private set { _skeleton_name = value; }
        }

        public float DurationTime
        {
            get { return _durationTime; }
            private set { _durationTime = value; }
        }
        
        /// <summary> 關鍵幀 </summary>
        public Keyframe[] Keyframes
        {
            get { return _keyframes; }
            private set { _keyframes = value; }
        }

        /// <summary> 影響的骨骼 </summary>
        public int[] BoneIndics
        {
            // Entry k is the skeleton bone index driven by element k of every keyframe's
            // Transforms, so both arrays must match in length and order.
            get { return _bone_indics; }
            private set { _bone_indics = value; }
        }

        /// <summary>
        /// the number of keyframes
        /// </summary>
        public int KeyframeCount
        {
            // Reads the array length directly, so it throws if the animation was built with null
            // keyframes; an empty array gives 0.
            get { return Keyframes.Length; }
        }

        public string SrcID
        {
            get { return Name; }
        }

        public int Counter
        {
            get { return _used_counter; }
            set { _used_counter = value; }
        }

        private string _name;
        private string _skeleton_name;
        private float _durationTime;
        private Keyframe[] _keyframes;
        private int[] _bone_indics;
        private int _used_counter;
    }
}
