/*
 * Holds a character's behavior together with its 3D position as a single value.
 */
using Microsoft.Xna.Framework;

namespace Torridex.Client
{
    public struct CharactarMovementDescription
    {

        public CharactarBehavior Behavior;
        public Vector3 Position;


    }
}
