/*
 * Declares an in-app purchase flow: Start opens a transaction for a package, Validate checks a
 * purchase and Buy completes it with a price. Validate and Buy each have a receipt form and a
 * message-plus-signature form.
 */
using System;
using Belvinia.Entities;

namespace Belvinia.Services
{
    public interface IIAPService
    {
        IProfilesService ProfilesService { get; set; }

        string StoreName { get; }

        void Start(string packageID, Action<IAPTransaction> callback, Action<Exception> errorCallback = null);

        void Start(string profileID, string packageID, Action<IAPTransaction> callback, Action<Exception> errorCallback = null);

        /// <summary>
        /// transactionID is optional and comes after the success callback.
        /// </summary>
        void Validate(string receipt, Action callback, string transactionID = null, Action<Exception> errorCallback = null);

        void Validate(string message, string signature, Action callback, string transactionID = null, Action<Exception> errorCallback = null);

        void Buy(string transactionID, string receipt, string priceReal, Action<IAPTransaction> callback, Action<Exception> errorCallback = null);

        void Buy(string transactionID, string message, string signature, string priceReal, Action<IAPTransaction> callback, Action<Exception> errorCallback = null);
    }
}
