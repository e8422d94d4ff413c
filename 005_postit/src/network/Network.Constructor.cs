using postit.abcc;
using postit.remote;

namespace postit.network
{
	public partial class Network : Remote
	{
		private Network(Abcc abcc)
			: base(OBJECT_ID, abcc)
		{
			// NetworkInstance reads the module state through this property while mapping.
			Abcc = abcc;
		}
	}
}
