/*
 * A texture resource that a source manager can find by id and count uses of through ISrcManager.
 * Each source loads its texture with a private ContentManagerExt whose ReadAsset call skips the
 * shared asset cache, so disposing one source frees a texture that no other source holds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Torridex.SkeletalAnimation
{
    interface ISrcManager
    {
        string SrcID { get; }
        int Counter { get; set; }
    }

    class Texture2DSource:ISrcManager,IDisposable
    {
        Texture2D _src;
        string _src_id;
        internal ContentManagerExt _content;
        Animator _animator;

        public int Counter { get; set; }

        public string SrcID
        {
            get { return _src_id; }
        }

        public Texture2D Src
        {
            get { return _src; }
            set { _src = value; }
        }

        public void Dispose()
        {
            if (null != _src)
            {
                _src.Dispose();
            }
        }

        Texture2DSource(Texture2D src, string src_id, Animator animator)
        {
            _animator = animator;
            _src = src;
            _src_id = src_id;
        }

        /// <summary>
        /// Throws LackSrcException naming the id when the asset under TexPath cannot be loaded; on
        /// success the returned source owns the texture.
        /// </summary>
        public static Texture2DSource LoadTexture2D(string src_id, Animator animator)
        {
            Texture2DSource info = new Texture2DSource(null, src_id, animator);
            Texture2D src = null;
            try
            {
                info._content = new ContentManagerExt(animator.Content);
                src = info._content.LoadSrc<Texture2D>(Animator.TexPath + "\\" + src_id);

                info.Src = src;
                return info;
            }
            catch (ContentLoadException)
            {
                if (null != src) src.Dispose();
                throw new LackSrcException(src_id, typeof(Texture2D).ToString());
            }
        }

    }

    sealed class Texture2DSourceCollection : Collection<Texture2DSource>
    {
        public Texture2DSourceCollection(IList<Texture2DSource> infos) : base(infos) { }
    }

    class ContentManagerExt : ContentManager
    {
        /// <summary>
        /// Copies the service provider and root directory so relative asset paths resolve as in the
        /// animator's content manager.
        /// </summary>
        public ContentManagerExt(ContentManager content) : base(content.ServiceProvider, content.RootDirectory) { }
        public T LoadSrc<T>(string src_name)
        {
                // ReadAsset instead of Load reads the asset fresh on each call rather than
                // returning a cached instance.
                return ReadAsset<T>(src_name, null);
        }
    }
}
