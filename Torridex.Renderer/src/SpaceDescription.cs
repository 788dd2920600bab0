/*
 * Small value describing a space: its type, a unit count, and an Fov that the constructor fills
 * from its range argument.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Torridex.Renderer
{
    public struct SpaceDescription
    {
        public int Fov;
        public int Units;
        public SpaceType Type;
        public SpaceDescription(int range, int units, SpaceType type)
        {
            Fov = range;
            Units = units;
            Type = type;
        }
    }
}
