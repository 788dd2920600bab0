/*
 * Holds one channel's keyframes keyed by a float; callers add and read entries through the exposed
 * dictionary itself.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Torridex.Renderer
{
    public class AnimationChannel
    {
        private Dictionary<float, AnimationKeyframe> _keyframeList =
            new Dictionary<float, AnimationKeyframe>();
        public Dictionary<float, AnimationKeyframe> KeyframeList
        {
            get { return _keyframeList; }
        }
    }
}
