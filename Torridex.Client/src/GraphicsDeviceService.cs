/*
 * Creates the XNA graphics device on the control's native window, using the personal settings for
 * antialiasing and texture filtering, and offers it through IGraphicsDeviceService. The
 * constructor also registers this object in a service container, so the ContentManager that loads
 * from the Content folder can find the device.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Torridex.Client
{
    /// <summary>
    /// 在 GraphicsDeviceControl 的窗口上创建的图形设备，以及从 Content 目录读取资源的内容管理器。
    /// </summary>
    public class GraphicsDeviceService : IGraphicsDeviceService
    {
        public GraphicsDeviceService(GraphicsDeviceControl control)
        {
            // Sizes are truncated to whole pixels and kept at least 1, since a control not yet
            // laid out has zero size. Immediate presentation does not wait for vertical sync.
            var parameters = new PresentationParameters
            {
                BackBufferWidth = Math.Max(1, (int)control.ActualWidth),
                BackBufferHeight = Math.Max(1, (int)control.ActualHeight),
                BackBufferFormat = SurfaceFormat.Color,
                DepthStencilFormat = DepthFormat.Depth24,
                DeviceWindowHandle = control.Handle,
                PresentationInterval = PresentInterval.Immediate,
                // 设置面板的抗锯齿（个人设置）
                MultiSampleCount = Core.GameBase.Instance.MultiSampling ? 2 : 0,
                IsFullScreen = false
            };
            // Only sampler 0 gets the filtering choice here.
            GraphicsDevice = new GraphicsDevice(GraphicsAdapter.DefaultAdapter, GraphicsProfile.HiDef, parameters);
            // 设置面板的各向异性过滤
            GraphicsDevice.SamplerStates[0] = Core.GameBase.Settings.AllowAnisotropicFiltering ? SamplerState.AnisotropicWrap : SamplerState.LinearWrap;

            var services = new GameServiceContainer();
            // ContentManager looks up IGraphicsDeviceService in this container to get the device
            // when it loads graphics content.
            services.AddService(typeof(IGraphicsDeviceService), this);
            ContentManager = new ContentManager(services, "Content");
        }

        public GraphicsDevice GraphicsDevice { get; private set; }

        public ContentManager ContentManager { get; private set; }

        public event EventHandler<EventArgs> DeviceCreated;
        public event EventHandler<EventArgs> DeviceDisposing;
        public event EventHandler<EventArgs> DeviceReset;
        public event EventHandler<EventArgs> DeviceResetting;
    }
}
