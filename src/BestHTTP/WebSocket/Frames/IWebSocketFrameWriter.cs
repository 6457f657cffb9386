using System;

namespace BestHTTP.WebSocket.Frames
{
    /// <summary>
    /// Represents an object that can be converted to a byte array to send as a websocket frame.
    /// </summary>
    public interface IWebSocketFrameWriter
    {
        /// <summary>
        /// Full type of the IPhysicalFrameWriter.
        /// </summary>
        WebSocketFrameTypes Type { get; }

        /// <summary>
        /// Serializes the content to a byte array that can be sent as a full websocket frame.
        /// </summary>
        byte[] Get();
    }
}
