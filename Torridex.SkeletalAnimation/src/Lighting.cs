/*
 * Holds the lighting inputs for a shader effect. DirectLight keeps a color, direction, specular
 * color and slot index, and writes them into effect parameters whose names end in that index.
 * LightCollection creates a fixed number of default lights at construction. Assigning a light
 * through its indexer stamps it with its slot and passes it to the owning player's SetLight. Fog
 * keeps a color and start and end distances and writes them into three named parameters.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;


namespace Torridex.SkeletalAnimation
{
    public class DirectLight
    {

        #region PROPERTY
        Vector3 _color;
        public Vector3 Color
        {
            get { return _color; }
            set { _color = value; }
        }
        /// <summary>
        /// Normalized Direction
        /// </summary>
        Vector3 _direction;
        public Vector3 Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }
        Vector3 _specular_color;
        public Vector3 SpecularColor
        {
            get { return _specular_color; }
            set { _specular_color = value; }
        }
        /// <summary>
        /// mark the light heap index
        /// </summary>
        int _index;
        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }
        #endregion

        public void SetParameter(Effect effect)
        {
            // For index 2 these are Dc2, Dd2 and Sc2, so the effect must declare a parameter set
            // for each slot in use.
            effect.Parameters["Dc" + Index.ToString()].SetValue(Color);
            effect.Parameters["Dd" + Index.ToString()].SetValue(Direction);
            effect.Parameters["Sc" + Index.ToString()].SetValue(SpecularColor);
        }

        /// <summary>
        /// Both colors start black, and the direction starts as Vector3.Up (0, 1, 0), which is
        /// already unit length.
        /// </summary>
        public DirectLight()
        {
            Color = Vector3.Zero;
            Direction = Vector3.Up;
            SpecularColor = Vector3.Zero;
        }
    }

    public sealed class LightCollection : System.Collections.IEnumerable
    {
        #region FIELD
        List<DirectLight> _dir_light_list;
        AnimationPlayer _player;
        #endregion      

        #region PROERTY

        int _count;

        public int Count
        {
            get { return _count; }
            private set { _count = value; }
        }
        #endregion      

        /// <summary>
        /// The list is filled to count and never grows, so Count stays equal to its length. An
        /// index at or above count throws in both the getter and the setter.
        /// </summary>
        internal LightCollection(int count ,AnimationPlayer player)
        {
            Count = count;
            _player = player;
            _dir_light_list = new List<DirectLight>(count);
            for (int i = 0; i < count; i++)
            {
                _dir_light_list.Add(new DirectLight());
            }
        }

        public DirectLight this[int index]
        {
            get { return _dir_light_list[index]; }
            // Only assignment reaches the player; changing the fields of a light returned by the
            // getter does not call SetLight. Index is overwritten with the slot, so one light
            // assigned to two slots keeps the last slot.
            set
            {
                _dir_light_list[index] = value;
                _dir_light_list[index].Index = index;
                _player.SetLight(_dir_light_list[index]);
            }
        }

        #region IENUM INTERFACE
        public System.Collections.IEnumerator GetEnumerator()
        {
            return _dir_light_list.GetEnumerator();
        }

        #endregion
    }  

    public class Fog
    {
        #region PROERTY

        Vector3 _color;
        public Vector3 Color
        {
            get { return _color; }
            set { _color = value; }
        }
        float _fog_start;
        public float FogStart
        {
            get { return _fog_start; }
            set { _fog_start = value; }
        }
        float _fog_end;
        public float FogEnd
        {
            get { return _fog_end; }
            set { _fog_end = value; }
        }
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Fog is not effect.
        /// </summary>
        public Fog()
        {
            Color = Vector3.Zero;
            FogStart = 0;
            // The end is set to the largest float, giving the widest possible range from 0.
            FogEnd = float.MaxValue;
        }
        /// <summary>
        /// Creat a new fog.
        /// </summary>
        /// <param name="color"></param>
        /// <param name="fog_start"></param>
        /// <param name="fog_end"></param>
        public Fog(Vector3 color, float fog_start, float fog_end)
        {
            Color = color;
            FogStart = fog_start;
            FogEnd = fog_end;
        }
        #endregion

        #region MEMBER FUNCTION
        public void SetParameter(Effect effect)
        {
            effect.Parameters["Fc"].SetValue(Color);
            effect.Parameters["Fs"].SetValue(FogStart);
            effect.Parameters["Fe"].SetValue(FogEnd);
        }
        #endregion
    }
}
