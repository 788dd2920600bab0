/*
 * Passes a graphics device, and optionally the current frame's game time, to event handlers. Both
 * values are set once by a constructor and can only be read afterwards.
 */
namespace Torridex.Client {
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class GraphicsDeviceEventArgs : EventArgs {
        private GraphicsDevice graphicsDevice;
        /// <summary>
        /// Stays null when the one-argument constructor is used.
        /// </summary>
        private GameTime gameTime;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="device"></param>
        public GraphicsDeviceEventArgs(GraphicsDevice device) {
            this.GraphicsDevice = device;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="device"></param>
        /// <param name="gameTime"></param>
        public GraphicsDeviceEventArgs(GraphicsDevice device, GameTime gameTime) {
            this.GraphicsDevice = device;
            this.GameTime = gameTime;
        }

        /// <summary>
        /// 图形设备
        /// </summary>
        public GraphicsDevice GraphicsDevice {
            get { return this.graphicsDevice; }
            // The setter is private, so a handler can read the device but cannot replace it.
            private set { this.graphicsDevice = value; }
        }

        /// <summary>
        /// 游戏时间
        /// </summary>
        public GameTime GameTime {
            get { return this.gameTime; }
            private set { this.gameTime = value; }
        }
    }
}
