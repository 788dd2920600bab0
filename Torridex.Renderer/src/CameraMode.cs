/*
 * Lists three camera modes, with values fixed explicitly at 0, 1 and 2.
 */
using Microsoft.Xna.Framework;

namespace Torridex.Renderer
{
    public enum CameraMode
    {
        ThirdPerson = 0,
        FirstPerson = 1,
        CameraMove = 2
    }
}
