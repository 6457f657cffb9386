/*
 * Declares topic and subscription operations: querying topics, subscribing and unsubscribing with
 * optional PushSettings, changing subscriptions per device, and listing subscribed topics as
 * strings. It holds settable references to IProfilesService and ISessionsService.
 */
using Belvinia.Entities;
using System;

namespace Belvinia.Services
{
    public interface ITopicsService : ICommunicationModule, IService
    {
        IProfilesService ProfilesService { get; set; }

        ISessionsService SessionsService { get; set; }

        void Get(Criteria criteria, Action<Topic[]> callback = null, Action<Exception> errorCallback = null);

        void Subscribe(string topicId, PushSettings pushProperties = null, Action callback = null, Action<Exception> errorCallback = null);

        void Unsubscribe(string topicId, Action callback = null, Action<Exception> errorCallback = null);

        /// <summary>
        /// Both PushSettings arrays are optional, so a call may only add devices or only remove
        /// them.
        /// </summary>
        void ModifySubscription(string topicId, PushSettings[] devicesToSubscribe = null, PushSettings[] devicesToUnsubscribe = null, Action callback = null, Action<Exception> errorCallback = null);

        void GetMySubscribedTopics(Action<string[]> callback, Action<Exception> errorCallback = null);
    }
}
