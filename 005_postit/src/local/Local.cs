/*
 * Routes each received command message of one local object by instance id. Instance 0 goes to a
 * static handler that the subclass builds lazily, and any other id goes to the registered instance
 * with that id. An unknown id yields an UNSUPPORTED_INSTANCE error response. Register refuses
 * duplicate ids.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using postit.enums;
using postit.message;

namespace postit.local
{
	public abstract class Local<T> : ILocal where T : ILocalInstance
	{
		public const UInt16 MinimumInstanceId = 1;

		private readonly byte id;
		private readonly Lazy<LocalStatic> stat;

		protected abstract LocalStatic CreateStatic();

		private readonly List<T> instanceList = new List<T>();

		public Local(byte id)
		{
			this.id = id;
			// Deferred so that the abstract CreateStatic runs on the first instance-0 message,
			// after the subclass constructor has finished, rather than inside this constructor.
			stat = new Lazy<LocalStatic>(() => CreateStatic());
		}

		public Message HandleReceivedCommand(Message message)
		{
			Contract.Requires<ArgumentNullException>(message != null, "message != null");

			if (message.InstanceId == 0)
				return stat.Value.HandleReceivedCommand(message);

			var instance = Get(message.InstanceId) as ILocalInstance; // Find special message handler

			if (instance != null)
			{
				return instance.HandleReceivedCommand(message);
			}

			return message.NewErrorResponse(ErrorCode.UNSUPPORTED_INSTANCE);
		}

		public byte Id
		{
			get { return id; }
		}

		public void Register(T instance)
		{
			Contract.Requires<ArgumentNullException>(instance != null, "instance != null");

			if (instanceList.Exists(item => item.Id == instance.Id))
			{
				throw new InvalidOperationException(
					string.Format("The instance #{0} has already been registered", instance.Id));
			}
			instanceList.Add(instance);
		}

		public T Get(int instanceId)
		{
			return instanceList.Find(cand => cand.Id == instanceId);
		}

		protected UInt16 HighestInstanceNo()
		{
			// Throws InvalidOperationException when no instance is registered, because Max has no
			// value for an empty list.
			return instanceList.Max(cand => cand.Id);
		}

		protected UInt16 NumberOfInstances()
		{
			return (ushort) instanceList.Count;
		}
	}
}
