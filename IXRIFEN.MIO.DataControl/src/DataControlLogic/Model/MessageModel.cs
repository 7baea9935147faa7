using IXRIFEN.MIO.Infrastructure;
using System;

namespace IXRIFEN.MIO.DataControlLogic.Model
{
    /// <summary>
    /// One entry of the message log.
    /// </summary>
    public class MessageModel
    {
        public string MessageText { get; set; }

        public MessageTypes MessageType { get; set; }

        public DateTime LogTime { get; set; }
    }
}
