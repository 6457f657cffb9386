/*
 * Declares sending messages, either as a built Message or as a destination and body, and reading
 * the current profile's messages or messages matching criteria.
 */
using System;
using Belvinia.Entities;

namespace Belvinia.Services
{
    public interface IMessagesService : ICommunicationModule, IService
    {
        IProfilesService ProfilesService { get; set; }

        void Create(Message msg, Action<Message> callback, Action<Exception> errorCallback = null);

        /// <summary>
        /// Convenience overload that takes the destination and body as plain strings.
        /// </summary>
        void Create(string destination, string body, Action<Message> callback, Action<Exception> errorCallback = null);

        void GetMyMessages(Action<Message[]> callback, Action<Exception> errorCallback = null);

        void Get(Criteria criteria, Action<Message[]> callback, Action<Exception> errorCallback = null);
    }
}
