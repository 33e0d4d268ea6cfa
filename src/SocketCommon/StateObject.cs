using System.Net.Sockets;

namespace SocketCommon
{
	/// <summary>
	/// State of one socket connection; GameSocketManager tells the connection in use from older ones
	/// by it.
	/// </summary>
	public class StateObject
	{
		public Socket workSocket;
	}
}
