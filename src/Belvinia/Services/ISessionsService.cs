/*
 * Declares session handling: finding Session objects by Criteria, by ID or by an OAuth session
 * token, logging in with plain or OAuth login data, and logging out, alongside a settable
 * CurrentSession.
 */
using Belvinia.Entities;
using System;

namespace Belvinia.Services
{
    public interface ISessionsService : ICommunicationModule, IService
    {
        Session CurrentSession { get; set; }

        /// <summary>
        /// These three lookup methods take no error callback.
        /// </summary>
        void Get(Criteria criteria, Action<Session[]> callback);

        void GetSingle(Criteria criteria, Action<Session> callback);

        void GetSingleByID(string id, Action<Session> callback);

        void GetSessionCreatedWithOauth(string sessionToken, Action<Session> callback, Action<Exception> errorCallback = null);

        void Login(LoginData loginData, Action<Session> callback = null, Action<Exception> errorCallback = null);

        void Login(OAuthLoginData loginData, Action<Session> callback = null, Action<Exception> errorCallback = null);

        void Logout();
    }
}
