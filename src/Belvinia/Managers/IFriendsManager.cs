/*
 * Declares a friend list manager whose asynchronous operations mirror IRelationsManager but are
 * fixed to Friend elements, each reporting through a success callback and an optional error
 * callback. Its relations manager and services are settable properties, so they are supplied from
 * outside.
 */
using System;
using System.Collections.Generic;
using Belvinia.Entities;
using Belvinia.Services;

namespace Belvinia.Managers
{
    public interface IFriendsManager
    {
        string CurrentRelationID { get; set; }

        IRelationsManager<Friend> RelationsManager { get; set; }

        IRelationsService RelationsService { get; set; }

        IProfilesService ProfilesService { get; set; }

        /// <summary>
        /// Unlike the other members, this returns its result directly instead of through a
        /// callback.
        /// </summary>
        string GetFriendRelationFromCurrentProfile(Action<Exception> errorCallback = null);

        void Get(Action<Friend[]> callback, Action<Exception> errorCallback = null);

        void Add(string friendProfileID, Action<Friend> callback, Action<Exception> errorCallback = null);

        void AddMultiple(IEnumerable<string> friendProfileIDs, Action<Friend[]> callback, Action<Exception> errorCallback = null);

        void Remove(string friendProfileID, Action callback = null, Action<Exception> errorCallback = null);

        void Synchronize(IEnumerable<string> friendProfileIDs, Action callback = null, Action<Exception> errorCallback = null);
    }
}
