/*
 * Holds a single shared GameBase that links the 3D scene's graphics device with the graphics
 * options stored in the account's personal settings. Every option property reads and writes
 * through Settings, which returns the logged-in account's PersonalSettings or a fresh default
 * object. ApplyChanges pushes the antialiasing choice to the running device and then saves the
 * settings. GraphicsManager exposes the same settings in another form, and the remaining members
 * give the settings panel language strings, window handling and deferred work on the UI thread.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using Microsoft.Xna.Framework.Graphics;
using Torridex.Service;

namespace Torridex.Client.Core
{
    /// <summary>
    /// 三维场景的宿主：场景运行时的图形设备，以及存放在个人设置中的图形选项；
    /// 也为设置面板提供语言串、窗口和界面线程。
    /// </summary>
    public class GameBase
    {
        public static readonly GameBase Instance = new GameBase();

        private readonly GraphicsManager _graphicsManager = new GraphicsManager();

        public GraphicsManager GraphicsManager
        {
            get { return _graphicsManager; }
        }

        /// <summary>
        /// 场景运行时的图形设备（场景第一次载入完成后设置，此前的载入显示进度窗口；场景关闭时为 null）。
        /// </summary>
        public GraphicsDevice GraphicsDevice { get; set; }

        /// <summary>
        /// 三维场景正在运行。
        /// </summary>
        public bool IsRunning
        {
            get { return GraphicsDevice != null; }
        }

        /// <summary>
        /// 帐户的个人设置（未登录时为默认设置，不放进 AppData，不保存）。
        /// </summary>
        internal static PersonalSettings Settings
        {
            // With no logged-in settings each read builds a new default object, so values written
            // through the setters below are dropped until AppData.PersonalSettings exists.
            get { return AppData.PersonalSettings ?? new PersonalSettings(); }
        }

        public bool MultiSampling
        {
            get { return Settings.AllowAntialiasing; }
            set { Settings.AllowAntialiasing = value; }
        }

        public bool SimplyCreature
        {
            get { return Settings.SimplyCreature; }
            set { Settings.SimplyCreature = value; }
        }

        public RenderLevel RenderLevel
        {
            get { return Settings.RenderLevel; }
            set { Settings.RenderLevel = value; }
        }

        public int MaxAllowedRenderFps
        {
            get { return Settings.RenderFps; }
        }

        /// <summary>
        /// 场景画面的大小（没有场景时为 0 x 0）。
        /// </summary>
        public Microsoft.Xna.Framework.Point WindowSize
        {
            get
            {
                // Uses the device's back buffer size; for example, a 1280 by 720 back buffer gives
                // Point(1280, 720).
                return GraphicsDevice == null ? Microsoft.Xna.Framework.Point.Zero
                    : new Microsoft.Xna.Framework.Point(GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight);
            }
        }

        /// <summary>
        /// 界面语言（语言串文件的 Language）。
        /// </summary>
        public CultureInfo CurrentLanguage
        {
            // Falls back to zh-CN when the strings file has no Language entry.
            get { return new CultureInfo(StringResources.Instance.Find("Language") ?? "zh-CN"); }
        }

        public string GetLanguageString(string key)
        {
            return StringResources.Instance.Find(key);
        }

        /// <summary>
        /// 把抗锯齿用到运行中的场景设备，并保存个人设置（已登录时）。
        /// </summary>
        public void ApplyChanges()
        {
            if (GraphicsDevice != null)
            {
                // Works on a copy of the current parameters, changes only the sample count (2 when
                // antialiasing is on, 0 when off) and resets the device with that copy.
                PresentationParameters parameters = GraphicsDevice.PresentationParameters.Clone();
                parameters.MultiSampleCount = MultiSampling ? 2 : 0;
                GraphicsDevice.Reset(parameters);
            }
            // Saves only when an account's settings are loaded, into the file for the current
            // login name.
            if (AppData.PersonalSettings != null)
                Settings.Save(PersonalSettings.GetPath(LoginAccount.Instance.LoginName));
        }

        /// <summary>
        /// 重新启动程序。
        /// </summary>
        public void RestartGame()
        {
            // Starts the new process before shutting this one down, so the restart is launched
            // while the application is still running.
            Process.Start(Environment.ProcessPath);
            Application.Current.Shutdown();
        }

        public bool IsWindowOpen(WindowID id)
        {
            // Compares the short type name of each themed window's content with the enum name; for
            // example, WindowID.SettingsPanel matches content whose class is named SettingsPanel.
            return Application.Current.Windows.OfType<ThemeWindow>().Any(w => w.Content != null && w.Content.GetType().Name == id.ToString());
        }

        internal void OpenWindow(IWindowContent content)
        {
            // The new window is owned by the main window, so it stays above it and closes with it.
            ThemeWindow window = new ThemeWindow { Content = content, Owner = MainWindow.Instance };
            window.ShowWindow(content);
            window.Show();
        }

        /// <summary>
        /// 在界面线程上稍后执行。
        /// </summary>
        public void QueueForDispatch(DispatchedAction action)
        {
            // The cast makes null the single state argument; without it, null would be taken as
            // the whole argument array and the DispatchedAction would get no argument.
            Application.Current.Dispatcher.BeginInvoke(action, (object)null);
        }
    }

    /// <summary>
    /// 场景的画质选项；MasterDetailFactor 是 0 到 1 的总画质（个人设置按百分数保存）。
    /// </summary>
    public class GraphicsManager
    {
        public double MasterDetailFactor
        {
            // Settings store a percentage; for example, a stored 75 reads as 0.75, and writing
            // 0.333 stores Math.Round(33.3) = 33.
            get { return GameBase.Settings.GraphicMastercontrolLevel / 100.0; }
            set { GameBase.Settings.GraphicMastercontrolLevel = (int)Math.Round(value * 100); }
        }

        /// <summary>
        /// PreferMultiSampling and FullSceneAntialiasing both map onto AllowAntialiasing, the same
        /// setting as GameBase.MultiSampling, so changing one changes all three.
        /// </summary>
        public bool PreferMultiSampling
        {
            get { return GameBase.Settings.AllowAntialiasing; }
            set { GameBase.Settings.AllowAntialiasing = value; }
        }

        public bool FullSceneAntialiasing
        {
            get { return GameBase.Settings.AllowAntialiasing; }
            set { GameBase.Settings.AllowAntialiasing = value; }
        }

        /// <summary>
        /// Kept only on this object and never written to the personal settings.
        /// </summary>
        public FullSceneAntialiasingQuality FullSceneAntialiasingQuality { get; set; }
    }

    public enum FullSceneAntialiasingQuality
    {
        Low,
        Medium,
        High
    }

    /// <summary>
    /// 由 GameBase 管理的窗口。
    /// </summary>
    public enum WindowID
    {
        SettingsPanel
    }

    public delegate void DispatchedAction(object state);
}
