/*
 * Keeps a single HotKeyManager whose list pairs each global hotkey with the action it runs. Init
 * registers both hotkeys once against the main window handle. SetHKA and SetHKB later attach or
 * replace their actions by looking up the entry for the stored HotKey. Init must run before the
 * setters, because until then HKA and HKB are null and the lookup finds no entry.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Interop;
using Keys = System.Windows.Forms.Keys;

namespace Torridex.Client.Extensions
{
    /// <summary>
    /// 程序的全局热键：HKA（Ctrl+Alt+A）和 HKB（Ctrl+Alt+B），登录后在主窗口上注册。
    /// </summary>
    public class HotKeyManager
    {
        /// <summary>
        /// 热键和按下时的动作。
        /// </summary>
        public class HotKeyEntry
        {
            public HotKey HotKey;
            public Action Action;

            /// <summary>
            /// 动作正由这个热键的按下触发。
            /// </summary>
            public bool IsClicked;
        }

        /// <summary>
        /// 程序的热键。
        /// </summary>
        public static class AHKPara
        {
            public static HotKey HKA;
            public static HotKey HKB;
        }

        private static readonly HotKeyManager _instance = new HotKeyManager();

        private readonly List<HotKeyEntry> _entries = new List<HotKeyEntry>();

        public static HotKeyManager GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// 在主窗口上注册两个热键（已被占用的热键不注册）。
        /// </summary>
        public static void Init()
        {
            // A non-null HKA means Init already ran, so later calls do nothing.
            if (AHKPara.HKA != null)
            {
                return;
            }
            // The main window must already have a native handle; before the window is created this
            // handle is zero.
            IntPtr handle = new WindowInteropHelper(MainWindow.Instance).Handle;
            AHKPara.HKA = _instance.Register(new HotKey(ModifierKeys.Control | ModifierKeys.Alt, Keys.A, handle));
            AHKPara.HKB = _instance.Register(new HotKey(ModifierKeys.Control | ModifierKeys.Alt, Keys.B, handle));
        }

        public static void SetHKA(Action action)
        {
            _instance.FindHK(AHKPara.HKA).Action = action;
        }

        public static void SetHKB(Action action)
        {
            _instance.FindHK(AHKPara.HKB).Action = action;
        }

        public HotKeyEntry FindHK(HotKey hotKey)
        {
            return _entries.Find(entry => entry.HotKey == hotKey);
        }

        private HotKey Register(HotKey hotKey)
        {
            HotKeyEntry entry = new HotKeyEntry() { HotKey = hotKey };
            // The entry is listed before registration is attempted, so a hotkey that could not be
            // registered is still found by FindHK and can still hold an action.
            _entries.Add(entry);
            hotKey.HotKeyPressed += pressed =>
            {
                // Presses that arrive before an action is set are ignored.
                if (entry.Action == null)
                {
                    return;
                }
                // IsClicked is true only while the action runs, so code inside the action can tell
                // that this key started it.
                entry.IsClicked = true;
                entry.Action();
                entry.IsClicked = false;
            };
            try
            {
                hotKey.RegisterHotKey();
            }
            catch (HotKey.HotKeyRegistrationException)
            {
            }
            return hotKey;
        }
    }
}
