// Stand-in for the CUDLR remote debug console's server (CUDLR.Server): a component with a port;
// no console is served.
namespace CUDLR
{
	public class Server : UnityEngine.MonoBehaviour
	{
		public int Port = 55000;
	}
}
