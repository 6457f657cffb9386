/*
 * Declares the request surface shared by the entity services: reads by Criteria or URI, counting,
 * and creating, deleting and updating entities, all reporting through callbacks. It also exposes a
 * settable IRequestFactory and the entity arguments of the most recent Create and Update calls.
 */
using Belvinia.Entities;
using Belvinia.Request;
using System;
using System.Collections.Generic;

namespace Belvinia.Services
{
    public interface IService : ICommunicationModule
    {
        IRequestFactory RequestFactory { get; set; }

        void Get(Criteria criteria, Action<string> callback, Action<Exception> errorCallback = null, bool isSessionRequired = true);

        void Get(string uri, Action<string> callback, Action<Exception> errorCallback = null, bool isFullURL = false);

        /// <summary>
        /// This overload differs from the previous one only in its success callback, which also
        /// receives the response HeaderCollection.
        /// </summary>
        void Get(string uri, Action<string, HeaderCollection> callback, Action<Exception> errorCallback = null, bool isFullURL = false);

        void Count(Criteria criteria, Action<uint> callback, Action<Exception> errorCallback = null, bool isSessionRequired = true);

        void Create(Entity entity, Action<string> callback = null, Action<Exception> errorCallback = null, bool isSessionRequired = true, string actionParameter = null, bool arrayReceived = false);

        void Delete(string id, Action callback = null, Action<Exception> errorCallback = null, Dictionary<string, object> additionalQueryParameters = null);

        /// <summary>
        /// Update puts the error callback before the success callback, the reverse of the other
        /// methods, so positional arguments must follow this order.
        /// </summary>
        void Update(string id, Entity updateCriteria, Action<Exception> errorCallback = null, string domainParameter = null, Action successCallback = null);

        Entity LastCreateCallEntityArgument { get; }

        Entity LastUpdateCallEntityArgument { get; }

        string GetCurrentApplicationId();
    }
}
