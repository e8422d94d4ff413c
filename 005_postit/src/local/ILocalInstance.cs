/*
 * Same command-handling contract as ILocal, but instances carry a ushort identifier.
 */
using postit.message;

namespace postit.local
{
    public interface ILocalInstance
    {
        Message HandleReceivedCommand(Message command);
        ushort Id { get; }
    }
}
