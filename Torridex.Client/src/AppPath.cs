/*
 * Holds process-wide folder paths as public static string fields. Nothing here assigns them, so
 * each field stays null until other code sets it.
 */
namespace Torridex.Client
{
    public static class AppPath
    {
        public static string Process;
        public static string Configuration;
        public static string Users;
        public static string User;
        public static string SceneData;
        public static string Data;
        public static string Portrait;
        public static string PanelIcon;
        public static string Background;
        public static string Emotion;
        public static string Chamber;
        public static string Sounds;
        public static string Buffers;
        public static string Ski;
        public static string Ske;
    }
}
