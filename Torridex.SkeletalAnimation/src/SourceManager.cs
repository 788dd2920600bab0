/*
 * Caches resources by name with a reference count. GetSource loads a resource on its first request
 * through the delegate and sets its count to 1; a later request for the same name returns the
 * cached instance and increments the count. Recycle decrements the count and, at zero, disposes
 * the resource and drops it from the cache.
 */
using System;
using System.Collections.Generic;

namespace Torridex.SkeletalAnimation
{
    internal class SourceManager<SrcType> where SrcType:class,ISrcManager
    {
        public delegate SrcType LoadContent(string src_id, Animator animator);

        public LoadContent _load_content;

        private Animator _animator;

        Dictionary<string, SrcType> SrcDic = new Dictionary<string, SrcType>();

        public SourceManager(LoadContent load_content, Animator animator)
        {
            _animator = animator;
            _load_content = load_content;
        }

        public SrcType GetSource(string SrcName)
        {
            SrcType src = default(SrcType); ;
            // If the loader returns null, that null is added to the cache and setting Counter then
            // throws.
            if (SrcDic.TryGetValue(SrcName, out src))
            {
                src.Counter = src.Counter + 1;
            }
            else
            {
                src = _load_content(SrcName, _animator);
                SrcDic.Add(SrcName, src);
                src.Counter = 1;
            }
            return src;
        }

        /// <summary>
        /// The entry is removed only when the resource implements IDisposable. Any other resource
        /// stays cached with a count of 0, and the next GetSource raises it to 1. Removal uses
        /// SrcID rather than the name passed to GetSource, so the two must match.
        /// </summary>
        public void Recycle(SrcType src)
        {
            src.Counter = src.Counter - 1;
            if (0 == src.Counter)
            {
                var disposeSrc = src as IDisposable;
                if (null != disposeSrc)
                {
                    disposeSrc.Dispose();
                    SrcDic.Remove(src.SrcID);
                }
                // This only clears the local parameter; the caller's reference is unchanged.
                src = default(SrcType);
            }
        }
    }
}
