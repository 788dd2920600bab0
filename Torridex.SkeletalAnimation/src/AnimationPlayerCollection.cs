/*
 * Holds a list of AnimationPlayer objects, exposing only a count and non-generic enumeration
 * publicly while keeping the list itself and indexed access internal to the assembly.
 */
using System.Collections.Generic;
using System.Collections;

namespace Torridex.SkeletalAnimation
{
    public sealed class AnimationPlayerCollection : IEnumerable
    {
        internal AnimationPlayerCollection()
        {
            _player_list = new List<AnimationPlayer>();
        }
        /// <summary>
        /// Returns the field's own list, so internal code that adds or removes players changes this
        /// collection directly.
        /// </summary>
        internal List<AnimationPlayer> Players
        {
            get { return _player_list; }
        }
        internal AnimationPlayer this[int index]
        {
            get
            {
                return _player_list[index];
            }
        }
        public int Count
        {
            get { return _player_list.Count; }
        }
        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return _player_list.GetEnumerator();
        }

        #endregion

        private List<AnimationPlayer> _player_list;
    }
}
