/*
 * A holder for one settable Path string, with no behaviour.
 */
namespace Torridex.Client
{
    public class ChamberIcon
    {
        public string Path { get; set; }
    }
}
