using System.Net.Sockets;

namespace SocketCommon
{
	/// <summary>
	/// State of one socket connection; a received packet keeps the one it came in on, so whoever
	/// reads it knows which connection to answer.
	/// </summary>
	public class StateObject
	{
		public Socket workSocket;
	}
}
