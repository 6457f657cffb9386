// Stand-in for the BestHTTP SocketIO and WebSocket types that the in-tree fragments in src/BestHTTP
// name (Socket, Packet in their delegates; WebSocketFrameTypes in IWebSocketFrameWriter). Nothing
// in the game runs SocketIO or WebSocket, so they are names only.
namespace BestHTTP.SocketIO
{
	public class Socket
	{
	}

	public class Packet
	{
	}
}

namespace BestHTTP.WebSocket.Frames
{
	public enum WebSocketFrameTypes
	{
	}
}
