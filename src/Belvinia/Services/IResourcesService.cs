/*
 * Declares callback-based reads of Resource subtypes, either by Criteria or by label. Each comes
 * as a many-result form that delivers an array and a single-result form that delivers one
 * instance. It extends no base interface and receives its ISessionsService through a settable
 * property.
 */
using Belvinia.Entities;
using System;

namespace Belvinia.Services
{
    public interface IResourcesService
    {
        ISessionsService SessionsService
        {
            get;
            set;
        }

        void Get<TResource>(Criteria criteria, Action<TResource[]> callback, Action<Exception> errorCallback = null) where TResource : Resource, new();

        void GetSingle<TResource>(Criteria criteria, Action<TResource> callback, Action<Exception> errorCallback = null) where TResource : Resource, new();

        void GetByLabel<TResource>(string label, Action<TResource[]> callback, Action<Exception> errorCallback = null) where TResource : Resource, new();

        void GetSingleByLabel<TResource>(string label, Action<TResource> callback, Action<Exception> errorCallback = null) where TResource : Resource, new();
    }
}
