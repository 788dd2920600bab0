namespace Torridex.Service.Data {
    /// <summary>
    /// Extends SceneAsset with gallery data; Sg starts null, and EmbeddedMedia starts at None (0).
    /// </summary>
    public class GallerySceneAsset : SceneAsset {

        private SpecialGallery _sg;

        private EmbeddedMedia _embeddedMedia;

        /// <summary>
        /// 画廊数据
        /// </summary>
        public SpecialGallery Sg {
            get { return _sg; }
            set { _sg = value; }
        }

        /// <summary>
        /// 嵌入媒体
        /// </summary>
        public EmbeddedMedia EmbeddedMedia {
            get { return _embeddedMedia; }
            set { _embeddedMedia = value; }
        }
    }

}
