/*
 * Asset kinds: Texture is 0, the default, and Model is 1.
 */
namespace Torridex.Service.Data {

    public enum SceneAssetType {
        Texture = 0,
        Model
    }
}
