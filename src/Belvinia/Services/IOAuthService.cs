/*
 * Declares third-party login and account linking by provider name. LogIn and EnableAuthorization
 * each have a form with a two-string callback and a form taking userID and accessToken that yields
 * a Session or OAuthAccount; the mapping methods convert between labels and provider names. It
 * extends ICommunicationModule but not IService.
 */
using System;
using Belvinia.Entities;

namespace Belvinia.Services
{
    public interface IOAuthService : ICommunicationModule
    {
        string[] SupportedProviders { get; }

        void LogIn(string providerName, Action<string, string> callback, Action<Exception> errorCallback = null);

        void LogIn(string providerName, string userID, string accessToken, Action<Session> callback, Action<Exception> errorCallback = null);

        void EnableAuthorization(string providerName, Action<string, string> callback, Action<Exception> errorCallback = null);

        void EnableAuthorization(string providerName, string userID, string accessToken, Action<OAuthAccount> callback, Action<Exception> errorCallback = null);

        void DisableAuthorization(string providerName, Action callback = null, Action<Exception> errorCallback = null);

        void GetMyEnabledProviders(Action<OAuthAccount[]> callback, Action<Exception> errorCallback);

        void GetOAuthAccountById(string id, Action<OAuthAccount> callback, Action<Exception> errorCallback);

        string MapLabelToBelviniaProviderName(string label);

        string MapProviderNameToLabel(string name);
    }
}
