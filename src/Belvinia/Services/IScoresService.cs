/*
 * Declares leaderboard score operations: paged reads of a whole leaderboard or of a profile's
 * friends, one profile's score, submitting and deleting a score, and counting entries. Results
 * arrive through callbacks, and optional error callbacks receive an Exception. The generic
 * overloads deliver Score<TProfile>, so the attached profile is typed as a caller-chosen
 * AbstractProfile subclass with a parameterless constructor.
 */
using Belvinia.Entities;
using System;
using System.Collections.Generic;

namespace Belvinia.Services
{
    public interface IScoresService : ICommunicationModule, IService
    {
        /// <summary>
        /// limit and offset are nullable uint, so negative paging values cannot be passed and null
        /// leaves them unset.
        /// </summary>
        void Get(string leaderboardID, Action<Score[]> callback, Action<Exception> errorCallback = null,
            uint? limit = null, uint? offset = null, IEnumerable<string> additionalProfileFields = null);

        void Get<TProfile>(string leaderboardID, Action<Score<TProfile>[]> callback, Action<Exception> errorCallback = null,
            uint? limit = null, uint? offset = null, IEnumerable<string> additionalProfileFields = null) where TProfile : AbstractProfile, new();

        void Get(string leaderboardID, string profileID, Action<Score> callback, Action<Exception> errorCallback = null);

        void GetFriends(string leaderboardID, string friendRelationID, Action<Score[]> callback, Action<Exception> errorCallback = null,
            uint? limit = null, uint? offset = null, IEnumerable<string> additionalProfileFields = null);

        void GetFriends<TProfile>(string leaderboardID, string friendRelationID, Action<Score<TProfile>[]> callback, Action<Exception> errorCallback = null,
            uint? limit = null, uint? offset = null, IEnumerable<string> additionalProfileFields = null) where TProfile : AbstractProfile, new();

        void Submit(string leaderboardID, string profileID, int value, Action<Score> callback = null, Action<Exception> errorCallback = null);

        void Delete(string leaderboardID, string profileID, Action callback = null, Action<Exception> errorCallback = null);

        /// <summary>
        /// The count is delivered as a uint, so it cannot be negative.
        /// </summary>
        void Count(string leaderboardID, Action<uint> callback, Action<Exception> errorCallback = null);
    }
}
