/*
 * Pairs a command code with the function that turns a received command message into a message.
 * Instances come only from NewInstance, which, like the constructor, rejects a null handler.
 */
using System;
using System.Diagnostics.Contracts;
using postit.message;

namespace postit.local
{
	public class LocalCommand
	{
		private readonly byte id;

		private readonly Func<Message, Message> receivedCommandHandler;

		private LocalCommand(byte id, Func<Message, Message> receivedCommandHandler)
		{
			Contract.Requires<ArgumentNullException>(receivedCommandHandler != null, "receivedCommandHandler != null");

			this.receivedCommandHandler = receivedCommandHandler;
			this.id = id;
		}

		public byte Id
		{
			get { return id; }
		}

		public Func<Message, Message> CommandFunction
		{
			get { return receivedCommandHandler; }
		}

		public static LocalCommand NewInstance(byte id, Func<Message, Message> receivedCommandHandler)
		{
			Contract.Requires<ArgumentNullException>(receivedCommandHandler != null, "receivedCommandHandler != null");

			return new LocalCommand(id, receivedCommandHandler);
		}
	}
}
