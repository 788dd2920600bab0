/*
 * Carries the graphics window's mouse buttons and position as event data. HwndMouseState is a
 * mutable holder with public fields. HwndMouseEventArgs copies every field when it is built, so
 * later changes to that state never reach an event already raised.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Torridex.Client
{
    /// <summary>
    /// 图形窗口中鼠标按钮的状态与位置（窗口坐标）。
    /// </summary>
    public class HwndMouseState
    {
        public MouseButtonState LeftButton;
        public MouseButtonState RightButton;
        public MouseButtonState MiddleButton;
        public MouseButtonState X1Button;
        public MouseButtonState X2Button;
        public Point Position;
        public Point PreviousPosition;
    }

    /// <summary>
    /// 图形窗口的鼠标事件：事件发生时的按钮状态与位置，双击的是哪个按钮。
    /// </summary>
    public class HwndMouseEventArgs : EventArgs
    {
        /// <summary>
        /// Throws NullReferenceException when state is null. A state with no fields set gives
        /// Released for every button and (0,0) for both points, since those are the defaults.
        /// </summary>
        public HwndMouseEventArgs(HwndMouseState state)
        {
            LeftButton = state.LeftButton;
            RightButton = state.RightButton;
            MiddleButton = state.MiddleButton;
            X1Button = state.X1Button;
            X2Button = state.X2Button;
            Position = state.Position;
            PreviousPosition = state.PreviousPosition;
        }

        /// <summary>
        /// The setters are private, so handlers can read what the event reported but cannot change
        /// it.
        /// </summary>
        public MouseButtonState LeftButton { get; private set; }
        public MouseButtonState RightButton { get; private set; }
        public MouseButtonState MiddleButton { get; private set; }
        public MouseButtonState X1Button { get; private set; }
        public MouseButtonState X2Button { get; private set; }
        public Point Position { get; private set; }
        public Point PreviousPosition { get; private set; }
    }
}
