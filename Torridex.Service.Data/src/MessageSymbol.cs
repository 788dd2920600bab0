/*
 * Text prefixes that mark pictures, emotions and links inside message text.
 */
namespace Torridex.Service.Data {
    public static class MessageSymbol {
        public static string Picture = "#picture:";
        public static string Emotion = "#emotion:";
        public static string Url = "#url:";
    }
}
