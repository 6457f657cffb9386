namespace BestHTTP.SocketIO.Events
{
    /// <summary>
    /// A delegate that represents a Socket.IO callback function.
    /// </summary>
    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
}
