/*
 * A RemoteInstance whose instance id is fixed at 0.
 */
namespace postit.remote
{
	class RemoteStatic<T> : RemoteInstance<T> where T : Remote
	{
		protected RemoteStatic(T remote)
			: base(0, remote)
		{
		}
	}
}
