using Microsoft.Xna.Framework;

namespace Torridex.Renderer
{
    /// <summary>
    /// Tracks whether yaw changes took effect or movement is locked.
    /// </summary>
    public enum CameraState
    {
        /// <summary>
        /// default
        /// </summary>
        None = 0,
        /// <summary>
        /// yaw changed and effected
        /// </summary>
        Changed = 1,
        /// <summary>
        /// actor can't move
        /// </summary>
        Locked = 2
    }
}
