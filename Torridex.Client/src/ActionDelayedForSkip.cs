/*
 * Queues Action on Window's dispatcher at ContextIdle priority, below layout and render, so Start
 * returns at once; both properties must be set first.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Torridex.Client
{
    /// <summary>
    /// 把动作推迟到窗口处理完当前的布局与绘制之后再执行。
    /// </summary>
    public class ActionDelayedForSkip
    {
        public Window Window { get; set; }

        public Action Action { get; set; }

        public void Start()
        {
            Window.Dispatcher.BeginInvoke(Action, DispatcherPriority.ContextIdle);
        }
    }
}
