/*
 * Contract for one message channel: it posts messages by ushort type id with variable values,
 * flushes, reports whether it is busy and raises received events.
 */
using System;

namespace TORRELIO.AnybusNetGateway
{
    public interface IMessageChannel
    {
        event EventHandler<MessageReceivedEventArgs> MessageReceived;
        event EventHandler<UnexpectedMessageReceivedEventArgs> UnexpectedMessageReceived;

        bool IsBusy { get; }

        void PostMessage(ushort messageTypeId, params object[] values);
        void Flush();
    }
}
