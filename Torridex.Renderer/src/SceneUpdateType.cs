/*
 * Whether a scene update loads or unloads, as 0 or 1.
 */
using Microsoft.Xna.Framework;

namespace Torridex.Renderer
{
    public enum SceneUpdateType
    {

        Load = 0,
        Unload = 1

    }
}
