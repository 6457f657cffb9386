/*
 * Declares callback-based queries for the platform version and a DateTime time value.
 */
using Belvinia.Entities;
using System;

namespace Belvinia.Services
{
    public interface IUtilsService
    {
        void GetVersion(Action<PlatformVersion> callback, Action<Exception> errorCallback = null);

        void GetTime(Action<DateTime> callback, Action<Exception> errorCallback = null);
    }
}
