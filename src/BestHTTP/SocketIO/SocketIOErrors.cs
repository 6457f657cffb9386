namespace BestHTTP.SocketIO
{
    /// <summary>
    /// Well-known Socket.IO errors that can be sent by the server.
    /// </summary>
    public enum SocketIOErrors: int
    {
        /// <summary>
        /// Unknown transport
        /// </summary>
        UnknownTransport = 0,

        /// <summary>
        /// Unknown sid.
        /// </summary>
        UnknownSid = 1,

        /// <summary>
        /// Bad handshake method
        /// </summary>
        BadHandshakeMethod = 2,

        /// <summary>
        /// Bad Request
        /// </summary>
        BadRequest = 3,

        /// <summary>
        /// Anything else
        /// </summary>
        Internal = 4,

        /// <summary>
        /// Socket.IO server can send this as we closing the connection. 
        /// </summary>
        User = 5
    }
}
