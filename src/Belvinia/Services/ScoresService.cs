using Belvinia.Entities;
using System;
using System.Collections.Generic;

namespace Belvinia.Services
{
    /// <summary>
    /// Singleton service for leaderboard scores of the current application. A score is addressed by
    /// leaderboard id plus profile id.
    /// </summary>
    public class ScoresService : BelviniaService, ICommunicationModule, IScoresService, IService
    {
        private static IScoresService _instance = null;

        public ScoresService()
        {
            SessionsService = Services.SessionsService.Instance;
        }

        public static IScoresService Instance
        {
            get
            {
                // Lazy singleton without locking. The first access is expected from a single
                // thread.
                if (_instance == null) _instance = new ScoresService();
                return _instance;
            }
        }

        /// <summary>
        /// After a reset, the next Instance re-reads SessionsService.Instance.
        /// </summary>
        public static void ResetInstance()
        {
            _instance = null;
        }

        protected override string BaseServiceUri
        {
            get { return "scores"; }
        }

        /// <summary>
        /// URLs nest as scores/{application}/{leaderboard_id}/{profile_id}. Delete below builds
        /// this shape.
        /// </summary>
        protected override string DefaultEntityUrlParameter
        {
            get { return "leaderboard_id"; }
        }

        protected override string DefaultSubEntityUrlParameter
        {
            get { return "profile_id"; }
        }

        /// <summary>
        /// Get a list of scores that belongs to the given leaderboard. The leaderboard belongs to the current application
        /// </summary>
        /// <param name="callback">The callback to invoke if the request succeeds</param>
        /// <param name="errorCallback">The callback to invoke if the request fails</param>
        /// <param name="leaderboardID">The leaderboard&#39;s id</param>
        /// <param name="limit">The limit of scores to be returned in the result array</param>
        /// <param name="offset">The score offset to skip for the returned results. Used to display different results when the limit is given</param>
        /// <param name="additionalProfileFields">Overrides the minimum profile fields to be returned</param>
        /// <returns></returns>
        public void Get(string leaderboardID, Action<Score[]> callback, Action<Exception> errorCallback = null, uint? limit = null, uint? offset = null, IEnumerable<string> additionalProfileFields = null)
        {
            // The callback is checked first, before any criteria or session validation.
            if (!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback))
                return;
            // Returns null after reporting a bad leaderboard id or a missing session. Stop in that
            // case.
            Criteria criteria = _constructGetCriteria(leaderboardID, errorCallback, limit, offset, additionalProfileFields);
            if (criteria == null)
                return;

            Get(criteria, (string text) =>
            {
                // Profiles come back as the base score profile type. Use Get<TProfile> for a
                // custom profile class.
                callback(EntityFactory<Score>.CreateArray(text));
            }, errorCallback);
        }

        /// <summary>
        /// Get a list of scores that belongs to the given leaderboard. The leaderboard belongs to the current application
        /// </summary>
        /// <typeparam name="TProfile">The profile&#39;s class. A class extending AbstractProfile</typeparam>
        /// <param name="callback">The callback to invoke if the request succeeds</param>
        /// <param name="errorCallback">The callback to invoke if the request fails</param>
        /// <param name="leaderboardID">The leaderboard&#39;s id</param>
        /// <param name="limit">The limit of scores to be returned in the result array</param>
        /// <param name="offset">The score offset to skip for the returned results. Used to display different results when the limit is given</param>
        /// <param name="additionalProfileFields">Overrides the minimum profile fields to be returned</param>
        /// <returns></returns>
        public void Get<TProfile>(string leaderboardID, Action<Score<TProfile>[]> callback, Action<Exception> errorCallback = null, uint? limit = null, uint? offset = null, IEnumerable<string> additionalProfileFields = null) where TProfile : AbstractProfile, new()
        {
            // Same flow as the non-generic Get, but it parses profiles into TProfile.
            if (!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback))
                return;
            Criteria criteria = _constructGetCriteria(leaderboardID, errorCallback, limit, offset, additionalProfileFields);
            if (criteria == null)
                return;

            Get(criteria, (string text) =>
            {
                callback(EntityFactory<Score<TProfile>>.CreateArray(text));
            }, errorCallback);
        }

        /// <summary>
        /// Get a specifc score by its id
        /// </summary>
        /// <param name="leaderboardID">The leaderboard&#39;s id</param>
        /// <param name="profileID">The profile&#39;s id</param>
        /// <param name="callback">The callback to invoke if the request succeeds</param>
        /// <param name="errorCallback">The callback to invoke if the request fails</param>
        public void Get(string leaderboardID, string profileID, Action<Score> callback, Action<Exception> errorCallback = null)
        {
            // Both ids are required because together they identify exactly one score.
            if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(leaderboardID, "leaderboardID", errorCallback))
                return;
            if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(profileID, "profileID", errorCallback))
                return;
            if (!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback))
                return;
            // The session check comes before criteria creation, because application_id is read
            // from CurrentSession.
            if (!checkSession(errorCallback))
                return;

            Criteria criteria = new Criteria();
            criteria.Filters.AddSimpleValueFilter("leaderboard_id", leaderboardID);
            criteria.Filters.AddSimpleValueFilter("profile_id", profileID);
            criteria.Filters.AddSimpleValueFilter("application_id", SessionsService.CurrentSession.application_id);

            Get(criteria, (string text) =>
            {
                 // CreateOrDefault reports parse failures through errorCallback itself. On null,
                 // the success callback is skipped so it never sees null.
                 Score entity = EntityFactory<Score>.CreateOrDefault(text, true, errorCallback, null);
                if (entity != null) callback(entity);
            }, errorCallback);
        }

        /// <summary>
        /// Get all scores from the friends that are given in the profile&#39;s relation. The leaderboard belongs to the current application.
        /// </summary>
        /// <param name="callback">The callback to invoke if the request succeeds</param>
        /// <param name="errorCallback">The callback to invoke if the request fails</param>
        /// <param name="leaderboardID">The leaderboard&#39;s id</param>
        /// <param name="friendRelationID">The id of the relation containing the user&#39;s friends</param>
        /// <param name="limit">The limit of scores to be returned in the result array</param>
        /// <param name="offset">The score offset to skip for the returned results. Used to display different results when the limit is given</param>
        /// <param name="additionalProfileFields">Overrides the minimum profile fields to be returned</param>
        /// <returns></returns>
        public void GetFriends(string leaderboardID, string friendRelationID, Action<Score[]> callback, Action<Exception> errorCallback = null, uint? limit = null, uint? offset = null, IEnumerable<string> additionalProfileFields = null)
        {
            // Friends variant: the regular leaderboard criteria plus a relation_id filter.
            if (!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback))
                return;
            Criteria criteria = _constructGetFriendsCriteria(leaderboardID, friendRelationID, errorCallback, limit, offset, additionalProfileFields);
            if (criteria == null)
                return;

            Get(criteria, (string text) =>
            {
                callback(EntityFactory<Score>.CreateArray(text));
            }, errorCallback);
        }

        /// <summary>
        /// Get all scores from the friends that are given in the profile&#39;s relation. The leaderboard belongs to the current application.
        /// </summary>
        /// <typeparam name="TProfile">The profile&#39;s class. A class extending AbstractProfile</typeparam>
        /// <param name="callback">The callback to invoke if the request succeeds</param>
        /// <param name="errorCallback">The callback to invoke if the request fails</param>
        /// <param name="leaderboardID">The leaderboard&#39;s id</param>
        /// <param name="friendRelationID">The id of the relation containing the user&#39;s friends</param>
        /// <param name="limit">The limit of scores to be returned in the result array</param>
        /// <param name="offset">The score offset to skip for the returned results. Used to display different results when the limit is given</param>
        /// <param name="additionalProfileFields">Overrides the minimum profile fields to be returned</param>
        /// <returns></returns>
        public void GetFriends<TProfile>(string leaderboardID, string friendRelationID, Action<Score<TProfile>[]> callback, Action<Exception> errorCallback = null, uint? limit = null, uint? offset = null, IEnumerable<string> additionalProfileFields = null) where TProfile : AbstractProfile, new()
        {
            // Generic friends variant that parses profiles into TProfile.
            if (!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback))
                return;
            Criteria criteria = _constructGetFriendsCriteria(leaderboardID, friendRelationID, errorCallback, limit, offset, additionalProfileFields);
            if (criteria == null)
                return;

            Get(criteria, (string text) =>
            {
                callback(EntityFactory<Score<TProfile>>.CreateArray(text));
            }, errorCallback);
        }

        /// <summary>
        /// Submit a new score to a specific leaderboard of the current application
        /// </summary>
        /// <param name="leaderboardID">The leaderboard&#39;s id</param>
        /// <param name="profileID">The profile&#39;s id</param>
        /// <param name="value">The score value. Can be a positive or a negative integer</param>
        /// <param name="callback">The callback to invoke if the request succeeds</param>
        /// <param name="errorCallback">The callback to invoke if the request fails</param>
        public void Submit(string leaderboardID, string profileID, int value, Action<Score> callback = null, Action<Exception> errorCallback = null)
        {
            // Both ids must be non-empty, and a session must be active before the submission is
            // built.
            if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(leaderboardID, "leaderboardID", errorCallback))
                return;
            if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(profileID, "profileID", errorCallback))
                return;
            if (!checkSession(errorCallback))
                return;

            // application_id comes from the current session, not from Settings.
            ScoreSubmission submission = new ScoreSubmission
            {
                application_id = this.SessionsService.CurrentSession.application_id,
                leaderboard_id = leaderboardID,
                profile_id = profileID,
                value = value
            };

            // Without a callback, the response is not parsed.
            Action<string> stringCallback = null;
            if (callback != null)
                stringCallback = (string text) => { callback(EntityFactory<Score>.Create(text, false)); };
            Create(submission, stringCallback, errorCallback);
        }

        /// <summary>
        /// Delete a given score
        /// </summary>
        /// <param name="callback">The callback to invoke if the request succeeds</param>
        /// <param name="errorCallback">The callback to invoke if the request fails</param>
        /// <param name="leaderboardID">The leaderboard&#39;s id</param>
        /// <param name="profileID">The profile&#39;s id</param>
        public void Delete(string leaderboardID, string profileID, Action callback = null, Action<Exception> errorCallback = null)
        {
            if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(leaderboardID, "leaderboardID", errorCallback))
                return;
            if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(profileID, "profileID", errorCallback))
                return;
            if (!checkSession(errorCallback))
                return;

            // Builds scores/{application_id}/{leaderboardID}/{profileID}. The segments must be
            // attached in this order.
            string resource_uri = BaseServiceUri;
            string application_id = SessionsService.CurrentSession.application_id;
            resource_uri = attachUrlParameter(application_id, resource_uri);
            resource_uri = attachUrlParameter(leaderboardID, resource_uri);
            resource_uri = attachUrlParameter(profileID, resource_uri);

            // CallbackTools.Convert adapts the parameterless callback to the request-callback
            // shape. The trailing false and true flags match those used in
            // RelationsService.Update.
            PerformRequest(resource_uri, BestHTTP.HTTPMethods.Delete, CallbackTools.Convert(callback), errorCallback, null, null, false, true);
        }

        /// <summary>
        /// Count all scores assigned to the leaderboard
        /// </summary>
        /// <param name="callback">The callback to invoke if the request succeeds</param>
        /// <param name="errorCallback">The callback to invoke if the request fails</param>
        /// <param name="leaderboardID">The leaderboard&#39;s id</param>
        public void Count(string leaderboardID, Action<uint> callback, Action<Exception> errorCallback = null)
        {
            // The leaderboard id and callback are checked. The count is scoped to the current
            // application.
            if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(leaderboardID, "leaderboardID", errorCallback))
                return;
            if (!ValidatorTools.ArgumentIsNotNull(callback, "callback", errorCallback))
                return;
            if (!checkSession(errorCallback))
                return;

            Criteria criteria = new Criteria();
            criteria.Filters.AddSimpleValueFilter("leaderboard_id", leaderboardID);
            // Reads CurrentSession.application_id, after the checkSession call above.
            criteria.Filters.AddSimpleValueFilter("application_id", this.SessionsService.CurrentSession.application_id);
            Count(criteria, callback, errorCallback);
        }

        /// <summary>
        /// Not supported: Please use the dedicated method with profile id and leaderboard id as parameters 
        /// </summary>
        [System.Obsolete("Not supported: Please use the dedicated method with profile id and leaderboard id as parameters")]
        public new void Delete(string id, Action callback = null, Action<Exception> errorCallback = null, Dictionary<string, object> additionalQueryParameters = null)
        {
            // Hides the base single-id Delete. A score needs both a leaderboard id and a profile
            // id, so this one always throws.
            throw new NotSupportedException("Please use the dedicated method with profile id and leaderboard id as parameters.");
        }

        /// <summary>
        /// Shared criteria builder. It returns null once an error has been reported.
        /// </summary>
        private Criteria _constructGetCriteria(string leaderboardID, Action<Exception> errorCallback, uint? limit, uint? offset, IEnumerable<string> additionalProfileFields)
        {
            if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(leaderboardID, "leaderboardID", errorCallback))
                return null;
            if (!checkSession(errorCallback))
                return null;

            Criteria criteria = new Criteria();
            criteria.Filters.AddSimpleValueFilter("leaderboard_id", leaderboardID);
            criteria.Filters.AddSimpleValueFilter("application_id", this.SessionsService.CurrentSession.application_id);
            // A null limit or offset leaves paging to the server.
            criteria.Limit = limit;
            criteria.Offset = offset;
            // Joins the profiles table only when extra fields are asked for. Otherwise the
            // server's minimum profile fields apply.
            if (additionalProfileFields != null)
                criteria.Joins.Add("profiles", additionalProfileFields);
            return criteria;
        }


        private Criteria _constructGetFriendsCriteria(string leaderboardID, string friendRelationID, Action<Exception> errorCallback, uint? limit, uint? offset, IEnumerable<string> additionalProfileFields)
        {
            // The relation id is validated before the leaderboard id. With both missing, only the
            // relation error is reported.
            if (!ValidatorTools.StringArgumentIsNotNullOrEmpty(friendRelationID, "friendRelationID", errorCallback))
                return null;

            Criteria criteria = _constructGetCriteria(leaderboardID, errorCallback, limit, offset, additionalProfileFields);
            if (criteria == null)
                return null;

            // Restricts scores to profiles in the given friend relation.
            criteria.Filters.AddSimpleValueFilter("relation_id", friendRelationID);
            return criteria;
        }
    }
}
