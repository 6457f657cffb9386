/*
 * Declares State queries by criteria or ID and creation of a new State from an action string and
 * an AppliedState.
 */
using System;
using Belvinia.Entities;

namespace Belvinia.Services
{
    public interface IApplicationStatesService : ICommunicationModule, IService
    {
        void Get(Criteria criteria, Action<State[]> callback, Action<Exception> errorCallback = null);

        void GetSingle(Criteria criteria, Action<State> callback, Action<Exception> errorCallback = null);

        void GetSingleByID(string id, Action<State> callback, Action<Exception> errorCallback = null);

        /// <summary>
        /// Both callbacks are optional here, unlike the query methods.
        /// </summary>
        void Create(string action, AppliedState state, Action<State> callback = null, Action<Exception> errorCallback = null);
    }
}
