/*
 * Routes SDK logging to Unity's Debug.Log, LogWarning and LogError, writing nothing when
 * Settings.IsLogEnabled is false. When Init runs with both logging and persistence enabled,
 * Unity's log callback appends every logged message, with its trace, type and UTC time, to an
 * in-memory list that PersistedEntries exposes. Without that Init call, the list stays empty.
 */
using System;

namespace Belvinia
{
    using System.Collections.Generic;
    using UnityEngine;

    public static class Log
    {
        public struct Entry
        {
            public string   message;
            public string   trace;
            public LogType  type;
            public DateTime utcDateTime;
        }

        /// <summary>
        /// Returns the live list itself, so entries added later appear through the same reference.
        /// </summary>
        public static ICollection<Entry> PersistedEntries { get { return _persistedEntries; } }

        static private ICollection<Entry> _persistedEntries = new List<Entry>();

        public static void Init()
        {
            if ( Settings.IsLogEnabled && Settings.IsLogPersisted )
            {
                // Unity invokes this callback for all Unity log output, not only messages sent
                // through this class.
                Application.RegisterLogCallback(_persistLog);
            }
        }

        public static void Debug( string format, params object[] args )
        {
            if ( Settings.IsLogEnabled )
            {
                var str = _format(format, args);
                UnityEngine.Debug.Log(str);
            }
        }

        public static void Warning( string format, params object[] args )
        {
            if ( Settings.IsLogEnabled )
            {
                var str = _format(format, args);
                UnityEngine.Debug.LogWarning(str);
            }
        }

        public static void Error( string format, params object[] args )
        {
            if ( Settings.IsLogEnabled )
            {
                var str = _format(format, args);
                UnityEngine.Debug.LogError(str);
            }
        }

        /// <summary>
        /// With no args, the format string is returned verbatim, so a plain message containing
        /// braces does not throw. For example, Debug("{x}") logs "{x}", while Debug("{0}", 5) logs
        /// "5".
        /// </summary>
        private static string _format(string format, params object[] args)
        {
            string str = null;
            if ( args.Length > 0 )
            {
                str = string.Format(format, args);
            }
            else
            {
                str = format;
            }

            return str;
        }

        private static void _persistLog( string message, string trace, LogType type )
        {
            // The time is taken when the callback fires, in UTC.
            _persistedEntries.Add(new Entry { message = message, trace = trace, type = type, utcDateTime = DateTime.UtcNow });
        }
    }
}
