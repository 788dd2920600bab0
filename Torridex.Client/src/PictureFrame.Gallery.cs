using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Torridex.Renderer;
using Torridex.Renderer.SpecialEntity;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// 图厅中的相框：场景中的一个相框资源（Gsa），显示其图片，鼠标可以选中。
    /// </summary>
    public partial class PictureFrame
    {
        private const float FrameWidth = 4f;
        private const float FrameHeight = 3f;
        private const float FrameDepth = 0.1f;
        private const int PictureWidth = 400;
        private const int PictureHeight = 300;

        private Stream _pictureStream;

        /// <summary>
        /// 场景 cs 中相框资源 gsa 的相框，图片从 stream 读入（LoadAsset）。
        /// </summary>
        public PictureFrame(ChamberScene cs, GallerySceneAsset gsa, Stream stream)
            : this(cs.Renderer.GraphicsDevice, new BasicEffect(cs.Renderer.GraphicsDevice), FrameWidth, FrameHeight, FrameDepth, PictureWidth, PictureHeight)
        {
            _scene = cs;
            Gsa = gsa;
            Index = gsa.ID;
            Visabled = true;
            _pictureStream = stream;
            SpecialGalleryManager = new SpecialGalleryManager { SpecialGallery = gsa.SpecialGallery };
            ZPictureFrame = new ZPictureFrame();
            IController = new ImageController(this);
        }

        public GallerySceneAsset Gsa { get; private set; }

        /// <summary>
        /// 相框中显示的图厅元素。
        /// </summary>
        public SpecialGalleryManager SpecialGalleryManager { get; private set; }

        /// <summary>
        /// 锁定的相框不能换图片。
        /// </summary>
        public ZPictureFrame ZPictureFrame { get; private set; }

        public IController IController { get; private set; }

        /// <summary>
        /// 读入图片，摆好位置。
        /// </summary>
        internal void LoadAsset()
        {
            if (_pictureStream != null)
            {
                _texture = Texture2D.FromStream(_gd, _pictureStream);
                _pictureStream = null;
            }
            ApplyTransform();
        }

        internal void UnloadAsset()
        {
            Dispose();
        }

        internal void Update(Camera camera)
        {
            ApplyTransform();
        }

        /// <summary>
        /// 以 effect 画出（看不见的相框不画），用场景相机的视图。
        /// </summary>
        internal void Render(BasicEffect effect)
        {
            if (!_visabled)
                return;
            _effect = effect;
            if (_scene != null)
            {
                _effect.View = _scene.Camera.View;
                _effect.Projection = _scene.Camera.Projection;
            }
            Render();
        }

        private ChamberScene _scene;

        /// <summary>
        /// 射线碰到相框时，若比 minDist 近（或还没有距离）就记下距离。
        /// </summary>
        internal void PickDetection(Ray ray, ref float? minDist)
        {
            float? distance = ray.Intersects(_aabb);
            if (distance.HasValue && (!minDist.HasValue || distance.Value < minDist.Value))
                minDist = distance;
        }

        /// <summary>
        /// 把相框的图片存成 width x height 的 JPEG。
        /// </summary>
        internal void SaveAsJpeg(string path, int width, int height)
        {
            if (_texture == null)
                return;
            using (var fs = File.Create(path))
                _texture.SaveAsJpeg(fs, width, height);
        }
    }

    public class SpecialGalleryManager
    {
        public SpecialGallery SpecialGallery { get; set; }
    }

    public class ZPictureFrame
    {
        public bool Lock { get; set; }
    }
}

namespace Torridex.Renderer.SpecialEntity
{
    using Torridex.Client;
    using Torridex.Renderer.SpecialEntity.State;

    /// <summary>
    /// 特殊实体的状态。
    /// </summary>
    public interface IController
    {
        object CurState { get; }
    }

    /// <summary>
    /// 相框图片的状态：锁定或未锁定。
    /// </summary>
    public class ImageController : IController
    {
        private readonly PictureFrame _pictureFrame;

        public ImageController(PictureFrame pictureFrame)
        {
            _pictureFrame = pictureFrame;
        }

        public object CurState
        {
            get { return _pictureFrame.ZPictureFrame.Lock ? (object)PictureFrameLocked.Instance : PictureFrameUnlocked.Instance; }
        }
    }
}

namespace Torridex.Renderer.SpecialEntity.State
{
    public class PictureFrameLocked
    {
        public static readonly PictureFrameLocked Instance = new PictureFrameLocked();
    }

    public class PictureFrameUnlocked
    {
        public static readonly PictureFrameUnlocked Instance = new PictureFrameUnlocked();
    }
}
