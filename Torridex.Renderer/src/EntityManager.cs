using System.Collections.Generic;

namespace Torridex.Renderer
{
    /// <summary>
    /// The entities of one space partition level, filed by cell.
    /// </summary>
    public class EntityManager
    {
        private SpaceDescription _description;
        private Space _space = new Space();

        public EntityManager(SpaceDescription description)
        {
            _description = description;
        }

        public SpaceDescription Description { get { return _description; } }
        public Space Space { get { return _space; } }

        /// <summary>
        /// The emid of the manager for a units/fov pair: units in the high 32 bits, fov in the low.
        /// </summary>
        public static ulong Get(int units, int fov)
        {
            return ((ulong)(uint)units << 32) | (uint)fov;
        }
    }

    public class Space
    {
        private Dictionary<SpaceCell, HashSet<Entity>> _cells = new Dictionary<SpaceCell, HashSet<Entity>>();
        public Dictionary<SpaceCell, HashSet<Entity>> Cells { get { return _cells; } }
    }
}
