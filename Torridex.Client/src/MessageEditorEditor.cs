/*
 * Wraps RichTextBox undo locking so that callers can split later edits into a separate undo step.
 */
using System.Windows.Controls;

namespace Torridex.Client
{
    public static class MessageEditorEditor
    {
        /// <summary>
        /// 锁定编辑框最近的撤销单元，之后的修改（如发送后清空）另成一步，可单独撤销。
        /// </summary>
        public static void SnapshotUndo(RichTextBox editor)
        {
            editor.LockCurrentUndoUnit();
        }
    }
}
