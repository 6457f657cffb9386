/*
 * Small static helpers that let asynchronous code call optional callbacks without a null check at
 * every call site. The error overloads log the exception text first. They then report failure to
 * the callback as the exception itself, as false, or as null. The success overloads pass true or
 * the result values straight through. CallLater delays an Action by running a coroutine on a
 * MonoBehaviour that the caller supplies.
 */
using System;
using System.Collections;

using UnityEngine;

using Belvinia.Entities;
using Belvinia.Request;

namespace Belvinia {
    public static class CallbackTools {
        /// <summary>
        /// Adapts a parameterless callback to the request/response callback shape by discarding
        /// both arguments. A null callback stays null, so callers can still test for its absence.
        /// </summary>
        public static Action<IRequest, IResponse> Convert(Action callback) {
            return callback == null ? null : new Action<IRequest, IResponse>((request, response) => callback());
        }

        public static void Call(Action callback) {
            if (callback != null)
                callback();
        }

        /// <summary>
        /// Logs before notifying, so the error is recorded even when no callback is given. The
        /// error must not be null, because ToString is called on it.
        /// </summary>
        public static void NotifyError(Exception error, Action<Exception> errorCallback) {
            Log.Error(error.ToString());
            if (errorCallback != null)
                errorCallback(error);
        }

        public static void NotifyError(Exception error, Action<bool> callback) {
            Log.Error(error.ToString());
            if(callback != null) {
                callback(false);
            }
        }

        /// <summary>
        /// Reference-type results signal failure as null, so a null result passed to a success
        /// callback would look the same as an error.
        /// </summary>
        public static void NotifyError<T>(Exception error, Action<T> callback) where T : class {
            Log.Error(error.ToString());
            if(callback != null) {
                callback(null);
            }
        }

        public static void NotifySuccess(Action<bool> callback) {
            if(callback != null) {
                callback(true);
            }
        }

        public static void NotifySuccess(string text, Action<string> callback) {
            if(callback != null) {
                callback(text);
            }
        }

        public static void NotifySuccess(string text, HeaderCollection headers, Action<string, HeaderCollection> callback) {
            if(callback != null) {
                callback(text, headers);
            }
        }

        public static void NotifySuccess(IRequest request, IResponse response, Action<IRequest, IResponse> callback) {
            if(callback != null) {
                callback(request, response);
            }
        }

        public static void NotifySuccess(uint count, Action<uint> callback) {
            if(callback != null) {
                callback(count);
            }
        }

        /// <summary>
        /// Throws at once when there is no MonoBehaviour, because a coroutine can only run on a
        /// living component. The callback then runs after delay seconds of scaled game time, as
        /// WaitForSeconds measures it.
        /// </summary>
        public static void CallLater(MonoBehaviour dispatcher, float delay, Action callback) {
            if (dispatcher == null)
                throw new System.NullReferenceException("Callback dispatcher is null. Be sure to start the game loop and provide living MonoBehavior.");

            dispatcher.StartCoroutine(_waitForSecondsCallLater(delay, callback));
        }

        /// <summary>
        /// The coroutine body waits once and then invokes the callback through Call, so a null
        /// callback is simply ignored.
        /// </summary>
        static IEnumerator _waitForSecondsCallLater(float delay, Action callback) {
            yield return new WaitForSeconds(delay);
            CallbackTools.Call(callback);
        }
    }
}
