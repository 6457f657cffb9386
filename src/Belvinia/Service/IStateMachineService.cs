/*
 * Declares State queries by Criteria, counting and creation, each returning its result through a
 * callback with an optional error callback.
 */
using System;
using Belvinia.Entities;

namespace Belvinia.Service
{
    public interface IStateMachineService
    {
        void Get(Criteria c, Action<State[]> callback, Action<Exception> errorCallback = null);

        void Count(Criteria c, Action<int> callback, Action<Exception> errorCallback = null);

        void Create(State s, Action<State> callback, Action<Exception> errorCallback = null);
    }
}
