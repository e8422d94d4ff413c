using System;
using System.Diagnostics.Contracts;
using postit.abcc;
using postit.message;

namespace postit.remote
{
	public abstract class Remote
	{
		private readonly byte id;
		private readonly Abcc abcc;

		protected Remote(byte id, Abcc abcc)
		{
			Contract.Requires<ArgumentNullException>(abcc != null, "abcc != null");

			this.abcc = abcc;
			this.id = id;
		}

		public Message SendCommandReceiveResponse(Message message)
		{
			Contract.Requires<ArgumentNullException>(message != null, "message != null");

			// The outgoing command is rebuilt with this object's id as destination, so callers
			// never set the destination themselves.
			Message response = abcc.SendCommandReceiveResponse(message.NewCommandFromDestinationObjectId(id));

			return response;
		}
	}
}
