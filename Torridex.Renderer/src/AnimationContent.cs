/*
 * Holds one animation clip as plain data: a name, a duration, the name of the skeleton it targets,
 * and a map of channels keyed by string.
 */
using System;
using System.Collections.Generic;

namespace Torridex.Renderer
{
    public class AnimationContent
    {
        private string _name;
        private TimeSpan _duration;
        /// <summary>
        /// The map is created once and has no setter, so callers add or change channels in place;
        /// keys use the default case-sensitive string comparison.
        /// </summary>
        private Dictionary<string, AnimationChannel> _channelList = new Dictionary<string, AnimationChannel>();
        private string _skeletonName;

        public string SkeletonName { get { return _skeletonName; } set { _skeletonName = value; } }
        public TimeSpan Duration { get { return _duration; } set { _duration = value; } }
        public string Name { get { return _name; } set { _name = value; } }
        public Dictionary<string, AnimationChannel> ChannelList { get { return _channelList; } }
    }
}
