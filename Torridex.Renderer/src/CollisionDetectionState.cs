namespace Torridex.Renderer
{
    /// <summary>
    /// Result of a collision check for an attempted move.
    /// </summary>
    public enum CollisionDetectionState
    {
        None = 0,
        /// <summary>
        /// Represent  that  what we want to do will be blocked
        /// </summary>
        Obstructed = 1,
        /// <summary>
        /// Represent  that  these is no  obstruction
        /// </summary>
        Restore = 2
    }
}
