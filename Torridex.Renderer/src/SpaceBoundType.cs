/*
 * Four bound kinds with implicit values, Fov 0 through Unload 3.
 */
using System;

namespace Torridex.Renderer
{
    public enum SpaceBoundType
    {
        Fov,
        Buffer,
        Load,
        Unload,
    }

}
