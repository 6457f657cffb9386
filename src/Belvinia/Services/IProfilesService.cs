/*
 * Declares generic profile creation, lookup and update over AbstractProfile subtypes, with a
 * settable CurrentProfile. Create can return a different profile type from the one sent, and
 * setAsMyProfile defaults to false.
 */
using System;
using Belvinia.Entities;

namespace Belvinia.Services
{
    public interface IProfilesService : ICommunicationModule, IService
    {
        AbstractProfile CurrentProfile { get; set; }

        ISessionsService SessionsService { get; set; }

        IRelationsService RelationsService { get; set; }

        void Create<TProfile>(TProfile profile, Action<TProfile> callback = null, Action<Exception> errorCallback = null, bool setAsMyProfile = false)
            where TProfile : AbstractProfile, new();

        /// <summary>
        /// TProfileReturned lets the callback receive a different profile subtype from the one
        /// sent.
        /// </summary>
        void Create<TProfile, TProfileReturned>(TProfile profile, Action<TProfileReturned> callback = null, Action<Exception> errorCallback = null, bool setAsMyProfile = false)
            where TProfile : AbstractProfile, new()
            where TProfileReturned : AbstractProfile, new();

        void Get<TProfile>(Action<TProfile[]> callback, Action<Exception> errorCallback = null)
            where TProfile : AbstractProfile, new();

        void Get<TProfile>(Criteria criteria, Action<TProfile[]> callback, Action<Exception> errorCallback = null)
            where TProfile : AbstractProfile, new();

        /// <summary>
        /// This overload names no target ID, while the next takes one explicitly; in both the error
        /// callback comes first.
        /// </summary>
        void Update<TProfile>(TProfile updateCriteria, Action<Exception> errorCallback = null, Action callback = null)
            where TProfile : AbstractProfile, new();

        void Update<TProfile>(string id, TProfile updateCriteria, Action<Exception> errorCallback = null, Action callback = null)
            where TProfile : AbstractProfile, new();

        /// <summary>
        /// This constraint omits new(), unlike the other generic members.
        /// </summary>
        TProfile GetCurrentProfileOrNullAndNotifyError<TProfile>(Action<Exception> errorCallback)
            where TProfile : AbstractProfile;
    }
}
