/*
 * Declares response data: raw bytes, text, a Unity Texture2D view, status code, headers and a
 * received flag.
 */
using UnityEngine;

namespace Belvinia.Request
{
    public interface IResponse
    {
        byte[] Body { get; }

        string BodyAsText { get; }

        Texture2D BodyAsImage { get; }

        uint StatusCode { get; }

        HeaderCollection Headers { get; }

        bool IsReceived { get; }
    }
}
