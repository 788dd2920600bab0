using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Torridex.Renderer
{
    /// <summary>
    /// Owns the camera and the entity managers of a scene. The camera reads the viewport size,
    /// aspect ratio and planes from here and is moved once per Render.
    /// </summary>
    public class SceneManager
    {
        private int _width;
        private int _height;
        private float _nearPlaneDistance = 0.1f;
        private float _farPlaneDistance = 1000f;
        private Camera _camera;
        /// <summary>
        /// key:emid (EntityManager.Get); value:entity manager
        /// </summary>
        private Dictionary<ulong, EntityManager> _emcd = new Dictionary<ulong, EntityManager>();

        public SceneManager()
        {
            _camera = new Camera(this);
        }

        public int Width { get { return _width; } set { _width = value; } }
        public int Height { get { return _height; } set { _height = value; } }
        /// <summary>
        /// Width / Height; only read while both are non-zero.
        /// </summary>
        public float AspectRatio { get { return (float)_width / _height; } }
        public float NearPlaneDistance { get { return _nearPlaneDistance; } set { _nearPlaneDistance = value; } }
        public float FarPlaneDistance { get { return _farPlaneDistance; } set { _farPlaneDistance = value; } }
        public Camera Camera { get { return _camera; } }
        public Dictionary<ulong, EntityManager> Emcd { get { return _emcd; } }
        public SceneRoot Root { get { return _root ?? (_root = new SceneRoot(this)); } }
        private SceneRoot _root;

        /// <summary>
        /// Called once per frame: moves the camera from this frame's mouse deltas.
        /// </summary>
        public virtual void Render(GameTime gameTime)
        {
            _camera.Update(gameTime);
        }
    }
}
