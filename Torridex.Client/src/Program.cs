/*
 * Entry point: runs on a single-threaded apartment thread and passes control straight to App.Main.
 */
namespace Torridex.Client
{
    static internal class Program           
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.STAThreadAttribute()]
        public static void Main()
        {
            global::Torridex.Client.App.Main();
        }
    }
}
