/*
 * Pairs a texture name with an integer channel.
 */
namespace Torridex.Renderer
{
    public class TextureDescription
    {
        public string Name { get; set; }
        public int Channel { get; set; }
    }
}
