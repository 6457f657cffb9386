/*
 * Declares reading and updating achievement progress, with overloads taking no profile ID and
 * overloads taking an explicit one.
 */
using System;
using Belvinia.Entities;

namespace Belvinia.Services
{
    public interface IAchievementsService : ICommunicationModule, IService
    {
        IProfilesService ProfilesService { get; set; }

        void Get(Action<AchievementProgress> callback, Action<Exception> errorCallback = null);

        void Get(string profileID, Action<AchievementProgress> callback, Action<Exception> errorCallback = null);

        /// <summary>
        /// In both Update overloads the error callback precedes the success callback.
        /// </summary>
        void Update(AchievementProgress.ProgressCollection progress, Action<Exception> errorCallback = null, Action callback = null);

        void Update(string profileID, AchievementProgress.ProgressCollection progress, Action<Exception> errorCallback = null, Action callback = null);
    }
}
