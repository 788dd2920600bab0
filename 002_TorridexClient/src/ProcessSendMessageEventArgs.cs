using System;
using System.Collections.Generic;

namespace Torridex.Client
{
    /// <summary>
    /// Message texts and picture entries sent together, with the time they were sent.
    /// </summary>
    public class ProcessSendMessageEventArgs : EventArgs
    {
        public List<string> Messages { get; set; }
        public List<string> Pictures { get; set; }
        public DateTime SendTime { get; set; }
    }
}
