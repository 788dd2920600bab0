// Stand-in for the Torridex server: the minimal equivalent of the client's ChamberMessage.
// The client's class sits in Torridex.Client/src/Net.Connection.cs beside `partial class Net` (which needs WPF), so it
// cannot be linked; this copy has the same name, namespace and members, hence the same data contract on the wire.
using System;

namespace Torridex.Client
{
    public class ChamberMessage
    {
        public DateTime CreateTime { get; set; }
        public int Source { get; set; }
        public int BallTarget { get; set; }
        public ChatMessageContent Content { get; set; }
    }
}
