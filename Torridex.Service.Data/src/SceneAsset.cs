/*
 * Describes one scene asset by its main file name, thumbnail name, asset type and update time.
 * Both names start as empty strings and the type starts as Texture, so these return non-null
 * values until a caller sets null. UpdateTime starts at 0.
 */
namespace Torridex.Service.Data {
    public class SceneAsset {   

        private SceneAssetType _assetType = SceneAssetType.Texture;
        
        private string _thumbnailFilename = string.Empty;

        private string _filename = string.Empty;

        private long _updateTime;

        /// <summary>
        /// 主文件
        /// </summary>
        public string Filename
        {
            get { return _filename; }
            set { _filename = value; }
        }

        public string ThumbnailFilename {
            get { return _thumbnailFilename; }
            set { _thumbnailFilename = value; }
        }

        /// <summary>
        /// 资产类型
        /// </summary>
        public SceneAssetType AssetType {
            get { return _assetType; }
            set { _assetType = value; }
        }

        /// <summary>
        /// 资产的最后更新时间
        /// </summary>
        public long UpdateTime {
            get { return _updateTime; }
            set { _updateTime = value; }
        }

    }
}
