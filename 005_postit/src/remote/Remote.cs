/*
 * Sends command messages to one remote object, stamping its object id on each one. Each message is
 * delivered either through a CommandChannel or through an Abcc, whichever the constructor
 * received.
 */
using System;
using System.Diagnostics.Contracts;
using postit.abcc;
using postit.message;
using TORRELIO.AnybusNetGateway.Foundation;

namespace postit.remote
{
	public abstract class Remote
	{
		private readonly byte id;
		private readonly Abcc abcc;
		private readonly CommandChannel commandChannel;

		protected Remote(byte id, Abcc abcc)
		{
			Contract.Requires<ArgumentNullException>(abcc != null, "abcc != null");

			this.abcc = abcc;
			this.id = id;
		}

		/// <summary>
		/// A remote object of the gateway itself, reached over the gateway's command channel.
		/// </summary>
		protected Remote(byte id, CommandChannel commandChannel)
		{
			Contract.Requires<ArgumentNullException>(commandChannel != null, "commandChannel != null");

			this.commandChannel = commandChannel;
			this.id = id;
		}

		public Message SendCommandReceiveResponse(Message message)
		{
			Contract.Requires<ArgumentNullException>(message != null, "message != null");

			Message command = message.NewCommandFromDestinationObjectId(id);
			// The command channel wins when it is set; otherwise the Abcc from the other
			// constructor carries the command.
			return commandChannel != null ? commandChannel.SendCommandReceiveResponse(command) : abcc.SendCommandReceiveResponse(command);
		}
	}
}
