/*
 * A Skin list with an integer indexer that tolerates high indexes, a linear lookup by skin name,
 * and non-generic enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework.Graphics;
namespace Torridex.SkeletalAnimation
{
    public class SkinCollection : System.Collections.IEnumerable
    {
        private List<Skin> _skin_list;
        /// <summary>
        /// Exposes the live list. The public members offer no way to add or remove skins.
        /// </summary>
        internal List<Skin> SkinList
        {
            get
            {
                return _skin_list;
            }
        }
        #region Public method
        public int Count
        {
            get
            {
                return _skin_list.Count;
            }
        }

        public SkinCollection()
        {
            _skin_list = new List<Skin>();
        }

        public Skin this[int index]
        {
            get
            {
                // An index at or past Count returns null. A negative index still reaches List and
                // throws ArgumentOutOfRangeException.
                if (index >= _skin_list.Count)
                    return null;
                return _skin_list[index];
            }
        }

        public Skin this[string skin_name]
        {
            get
            {
                // Returns the first match from a linear scan. Disposed skins report a null
                // SkinName, so looking up null returns the first disposed skin.
                for (int i = 0; i < _skin_list.Count; i++)
                {
                    Skin skin = _skin_list[i];
                    if (skin_name == skin.SkinName)
                    {
                        return skin;
                    }
                }
                return null;
            }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return _skin_list.GetEnumerator();
        }
        #endregion
    }
}
