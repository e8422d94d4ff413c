/*
 * Byte-identified local object that returns a message for each received command.
 */
using postit.message;

namespace postit.local
{
    public interface ILocal
    {
        Message HandleReceivedCommand(Message message);
        byte Id { get; }
    }
}
