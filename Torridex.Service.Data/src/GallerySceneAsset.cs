namespace Torridex.Service.Data {
    /// <summary>
    /// Extends SceneAsset with gallery data; SpecialGallery and EmbeddedMedia start null.
    /// </summary>
    public class GallerySceneAsset : SceneAsset {

        private SpecialGallery _specialGallery;

        private EmbeddedMedia _embeddedMedia;

        /// <summary>
        /// 画廊数据
        /// </summary>
        public SpecialGallery SpecialGallery {
            get { return _specialGallery; }
            set { _specialGallery = value; }
        }

        /// <summary>
        /// 场景中相框的编号
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 点击时的动作
        /// </summary>
        public OnClickCall OnClickFunc { get; set; }

        /// <summary>
        /// 点击时打开的网页或图片
        /// </summary>
        public string WebBrowserUrl { get; set; }

        /// <summary>
        /// 相框在场景中的物体名（截图以它命名）
        /// </summary>
        public string Object { get; set; }

        /// <summary>
        /// 嵌入媒体
        /// </summary>
        public EmbeddedMedia EmbeddedMedia {
            get { return _embeddedMedia; }
            set { _embeddedMedia = value; }
        }
    }

}
