/*
 * Declares leaderboard lookup plus score listing, submission, deletion and counting. Score methods
 * take no leaderboard argument, while the lookups can set CurrentLeaderboard through setAsCurrent.
 */
using System;
using System.Collections.Generic;
using Belvinia.Entities;

namespace Belvinia.Services
{
    public interface ILeaderboardsService : ICommunicationModule, IService
    {
        IScoresService ScoresService { get; set; }

        ISessionsService SessionsService { get; set; }

        IProfilesService ProfilesService { get; set; }

        Leaderboard CurrentLeaderboard { get; set; }

        void Get(Criteria criteria, Action<Leaderboard[]> callback, Action<Exception> errorCallback = null);

        void GetSingleByName(string name, Action<Leaderboard> callback, Action<Exception> errorCallback = null, bool setAsCurrent = false);

        void GetSingleByID(string id, Action<Leaderboard> callback, Action<Exception> errorCallback = null, bool setAsCurrent = false);

        /// <summary>
        /// limit and offset are nullable so paging can be left unset; additionalProfileFields names
        /// extra profile fields to return with each score.
        /// </summary>
        void GetScores(Action<Score[]> callback, Action<Exception> errorCallback = null, uint? limit = null, uint? offset = null, IEnumerable<string> additionalProfileFields = null);

        /// <summary>
        /// The generic form returns Score&lt;TProfile&gt; so profile data comes back typed;
        /// TProfile must be constructible.
        /// </summary>
        void GetScores<TProfile>(Action<Score<TProfile>[]> callback, Action<Exception> errorCallback = null, uint? limit = null, uint? offset = null, IEnumerable<string> additionalProfileFields = null)
            where TProfile : AbstractProfile, new();

        /// <summary>
        /// Scores for a friend relation given by its ID, with the same paging options.
        /// </summary>
        void GetFriendsScores(string friendRelationID, Action<Score[]> callback, Action<Exception> errorCallback = null, uint? limit = null, uint? offset = null, IEnumerable<string> additionalProfileFields = null);

        void GetFriendsScores<TProfile>(string friendRelationID, Action<Score<TProfile>[]> callback, Action<Exception> errorCallback = null, uint? limit = null, uint? offset = null, IEnumerable<string> additionalProfileFields = null)
            where TProfile : AbstractProfile, new();

        void GetMyScore(Action<Score> callback, Action<Exception> errorCallback = null);

        void GetScore(string profileID, Action<Score> callback, Action<Exception> errorCallback = null);

        /// <summary>
        /// The score value is a signed int, while Count reports an unsigned total.
        /// </summary>
        void SubmitScore(int value, Action<Score> callback, Action<Exception> errorCallback = null);

        void DeleteScore(Action callback, Action<Exception> errorCallback = null);

        void Count(Action<uint> callback, Action<Exception> errorCallback = null);
    }
}
