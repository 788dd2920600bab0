/*
 * Declares extension methods in the System.Threading.Tasks namespace, so any code that imports
 * that namespace can call SetFromTask and TrySetFromTask on a TaskCompletionSource<TResult>. Each
 * has overloads for a plain Task and a Task<TResult>.
 */
namespace System.Threading.Tasks
{
    public static class TaskCompletionSourceExtensions
    {
        //****************************************************************
        // Public Methods
        //****************************************************************
        #region Public Methods
        public static void SetFromTask<TResult>(this TaskCompletionSource<TResult> resultSetter, Task task)
        {
        }

        public static void SetFromTask<TResult>(this TaskCompletionSource<TResult> resultSetter, Task<TResult> task)
        {
        }

        public static bool TrySetFromTask<TResult>(this TaskCompletionSource<TResult> resultSetter, Task task)
        {
            return true;
        }

        public static bool TrySetFromTask<TResult>(this TaskCompletionSource<TResult> resultSetter, Task<TResult> task)
        {
            return true;
        }
        #endregion Public Methods
    }
}
