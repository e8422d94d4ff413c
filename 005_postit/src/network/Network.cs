/*
 * Declares object id 3 and creates the network remote object for a given Abcc through NewInstance,
 * which rejects a null Abcc.
 */
using System;
using System.Diagnostics.Contracts;
using postit.abcc;
using postit.remote;

namespace postit.network
{
	public partial class Network : Remote
	{
		public static readonly byte OBJECT_ID = 3;

		internal Abcc Abcc { get; private set; }

		public static Network NewInstance(Abcc abcc)
		{
			Contract.Requires<ArgumentNullException>(abcc != null, "abcc != null");

			return new Network(abcc);
		}
	}
}
