using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace NormeTra.UaBase
{
	/// <summary>
	/// A group of connections established by the server using the reverse connect mechanism.
	/// </summary>
	public class IncomingReverseConnectionGroup : IDisposable
	{
		/// <summary>
		/// Initializes the object.
		/// </summary>
		public IncomingReverseConnectionGroup()
		{
		}
		#region IDisposable Members

		/// <summary cref="IDisposable.Dispose" />
		protected virtual void Dispose(bool disposing)
		{
			// Repeated Dispose calls do nothing.
			if (!m_disposed)
			{
				if (disposing)
				{
					if (m_event != null)
					{
						m_event.Dispose();
						m_event = null;
					}
				}

				m_disposed = true;
			}
		}

		/// <summary cref="IDisposable.Dispose" />
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		/// <summary>
		/// The URI of the Server
		/// </summary>
		/// <value>The server URI.</value>
		public string ServerUri { get; set; }
		/// <summary>
		/// The available reverse connections
		/// </summary>
		/// <value>The connections.</value>
		public List<IncomingReverseConnection> Connections { get; set; }

		/// <summary>
		/// Any user data that is attached to the group
		/// </summary>
		/// <value>The user data.</value>
		public object UserData { get; set; }

		/// <summary>
		/// Adds the specified endpoint connection to the list of connections.
		/// </summary>
		/// <param name="endpointUrl">The endpoint URL.</param>
		/// <param name="connection">The connection.</param>
		public void Add(string endpointUrl, IProtocolConnection connection)
		{
			if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceStackModuleInfo>.ProgramFlow("=> IncomingReverseConnectionGroup.Add");
			}

			try
			{
				lock (m_lock)
				{
					// The list is created on the first Add, so Next and Clear must tolerate null.
					if (Connections == null)
					{
						Connections = new List<IncomingReverseConnection>();
					}

					// This tick value is the ordering key Next uses to pick the newest connection.
					long now = Utils.GetTickCount();

					Connections.Add(new IncomingReverseConnection
					{
						EndpointUrl = endpointUrl,
						Connection = connection,
						TimeReceived = now
					});

					if (TraceBase<TraceStackModuleInfo>.IncludeData)
					{
						TraceBase<TraceStackModuleInfo>.Data(string.Format("IncomingReverseConnectionGroup: Connection {0} added.", now));
					}

					if (m_event != null)
					{
						m_event.Set();
					}
				}
			}
			finally
			{
				if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceStackModuleInfo>.ProgramFlow("<= IncomingReverseConnectionGroup.Add");
				}
			}
		}

		/// <summary>
		/// Removes the specified connection from the group.
		/// </summary>
		/// <param name="connection">The connection that is no longer available.</param>
		public void Remove(IProtocolConnection connection)
		{
			lock (m_lock)
			{
				for (int ii = 0; ii < Connections.Count; ii++)
				{
					// Matching is by reference, and only the first matching entry is removed.
					if (Object.ReferenceEquals(connection, Connections[ii].Connection))
					{
						Connections.RemoveAt(ii);

						if (TraceBase<TraceStackModuleInfo>.IncludeData)
						{
							TraceBase<TraceStackModuleInfo>.Data("IncomingReverseConnectionGroup: Connection removed.");
						}

						return;
					}
				}
			}

			if (TraceBase<TraceStackModuleInfo>.IncludeData)
			{
				TraceBase<TraceStackModuleInfo>.Data("IncomingReverseConnectionGroup not removed.");
			}
		}

		/// <summary>
		/// Clears any available connections.
		/// </summary>
		public void Clear()
		{
			if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceStackModuleInfo>.ProgramFlow("=> IncomingReverseConnectionGroup.Clear");
			}

			try
			{
				lock (m_lock)
				{
					if (Connections == null)
					{
						return;
					}

					for (int ii = 0; ii < Connections.Count; ii++)
					{
						// Every connection is disposed, including ones Next has already handed
						// out.
						Connections[ii].Connection.Dispose();
					}

					Connections.Clear();
				}
			}
			finally
			{
				if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceStackModuleInfo>.ProgramFlow("<= IncomingReverseConnectionGroup.Clear");
				}
			}
		}

		/// <summary>
		/// Waits for an available incoming reverse connection.
		/// </summary>
		/// <param name="timeout">The timeout.</param>
		/// <returns></returns>
		public IncomingReverseConnection WaitForConnection(int timeout = -1)
		{
			if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceStackModuleInfo>.ProgramFlow("=> IncomingReverseConnectionGroup.WaitForConnection");
			}

			try
			{
				while (true)
				{
					lock (m_lock)
					{
						// Next takes m_lock again. The nested lock is re-entrant for the same
						// thread.
						IncomingReverseConnection connection = Next();

						if (connection != null)
						{
							if (TraceBase<TraceStackModuleInfo>.IncludeData)
							{
								TraceBase<TraceStackModuleInfo>.Data(string.Format("IncomingReverseConnectionGroup: Connection {0} selected", connection.TimeReceived));
							}

							return connection;
						}

						// The event is created only when a caller first has to wait. Until then,
						// Add has nothing to signal.
						if (m_event == null)
						{
							m_event = new ManualResetEvent(false);
						}

						// Reset runs under the same lock that Add takes to signal. A connection
						// added after Next found nothing therefore sets the event again, and the
						// wait below cannot miss it.
						m_event.Reset();
					}

					// A timeout of -1 waits without limit. Each pass restarts the full timeout, so
					// the total wait can exceed it when a signalled connection is claimed by
					// another caller first.
					if (!m_event.WaitOne(timeout))
					{
						throw new TimeoutException();
					}
				}
			}
			finally
			{
				if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceStackModuleInfo>.ProgramFlow("<= IncomingReverseConnectionGroup.WaitForConnection");
				}
			}
		}

		/// <summary>
		/// Returns the most recently received connection that is not yet assigned.
		/// </summary>
		/// <returns></returns>
		public IncomingReverseConnection Next()
		{
			if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceStackModuleInfo>.ProgramFlow("=> IncomingReverseConnectionGroup.Next");
			}

			try
			{
				lock (m_lock)
				{
					IncomingReverseConnection selected = null;

					// A group that never had a connection added has a null list, which is treated
					// as empty.
					if (Connections != null)
					{
						foreach (IncomingReverseConnection connection in Connections)
						{
							if (!connection.Assigned)
							{
								if (selected == null)
								{
									selected = connection;
									continue;
								}

								// Strict comparison keeps the earlier list entry on ties. With
								// unassigned TimeReceived values 100, 250 and 180, the entry with
								// 250 is chosen.
								if (selected.TimeReceived < connection.TimeReceived)
								{
									selected = connection;
								}
							}
						}

						if (selected != null)
						{
							// Marking the connection assigned stops later Next or
							// WaitForConnection calls from returning it again. It stays in the
							// list until Remove or Clear.
							selected.Assigned = true;
						}
					}

					return selected;
				}
			}
			finally
			{
				if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceStackModuleInfo>.ProgramFlow("<= IncomingReverseConnectionGroup.Next");
				}
			}
		}

		#region Private Members
		private readonly object m_lock = new object();
		private ManualResetEvent m_event;
		private bool m_disposed;
		#endregion
	}
}
