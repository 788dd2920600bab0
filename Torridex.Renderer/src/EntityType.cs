/*
 * Entity kinds; Terrain has no explicit value, so it follows None as 1.
 */
using Microsoft.Xna.Framework;
using Torridex.Common;

namespace Torridex.Renderer
{
    public enum EntityType
    {
        None = 0,
        #region static

        /// <summary>
        /// ground/building
        /// </summary>
        Terrain
        #endregion static
    }
}
