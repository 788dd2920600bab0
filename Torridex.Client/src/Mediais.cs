/*
 * Lets the mute media key toggle the user's sound setting. CatchMediaCommand hooks the main
 * window's message loop once, and from then on Hook flips PersonalSettings.CloseSound and
 * refreshes the tray popup whenever a mute app command arrives.
 */
using System;
using System.Windows.Interop;

namespace Torridex.Client
{
    /// <summary>
    /// 媒体键：登录后从主窗口接收 WM_APPCOMMAND；静音键切换个人设置的关闭声音。
    /// </summary>
    public static class Mediais
    {
        private const int WM_APPCOMMAND = 0x0319;
        private const int APPCOMMAND_VOLUME_MUTE = 8;

        private static HwndSource _source;

        public static void CatchMediaCommand()
        {
            // A second call returns here, so the hook is never added twice.
            if (_source != null)
            {
                return;
            }
            // The main window must already have its Win32 handle. Before that the handle is zero
            // and no HwndSource is found for it.
            _source = HwndSource.FromHwnd(new WindowInteropHelper(MainWindow.Instance).Handle);
            _source.AddHook(Hook);
        }

        private static IntPtr Hook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // The command sits in the high word of lParam, with device flags in its top four bits,
            // and masking with 0x0FFF drops those flags: a high word of 0x8008 gives 8, the mute
            // command. Until PersonalSettings exists the key press is ignored.
            if (msg == WM_APPCOMMAND && (int)((lParam.ToInt64() >> 16) & 0x0FFF) == APPCOMMAND_VOLUME_MUTE && AppData.PersonalSettings != null)
            {
                AppData.PersonalSettings.CloseSound = !AppData.PersonalSettings.CloseSound;
                MainWindow.Instance.SetNotifyIconPopupContentStatusPanel();
            }
            // handled stays false and zero is returned, so other hooks and the window's default
            // processing still receive the message.
            return IntPtr.Zero;
        }
    }
}
