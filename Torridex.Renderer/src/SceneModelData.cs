using Microsoft.Xna.Framework;

namespace Torridex.Renderer
{
    /// <summary>
    /// One model placed in a scene, in XNA coordinates; Rotation is in radians.
    /// </summary>
    public class SceneModelData
    {
        public string ModelName { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Rotation { get; set; }
        public Vector3 Scale { get; set; }
        /// <summary>
        /// Cell size of the owner's space.
        /// </summary>
        public int Units { get; set; }
        /// <summary>
        /// emid of the entity manager that holds the model.
        /// </summary>
        public ulong OwnerId { get; set; }
    }
}
