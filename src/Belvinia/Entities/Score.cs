/*
 * Describes one leaderboard score row: a profile id, an optional value and rank, and an embedded
 * profile. The profile is generic so callers can supply any AbstractProfile subtype, and the new()
 * constraint requires a parameterless constructor. The non-generic Score fixes that type to
 * Profile.
 */
namespace Belvinia.Entities
{
    [System.Serializable]
    public class Score<TProfile> : Entity where TProfile : AbstractProfile, new()
    {
        #region Constructor
        public Score()
        {

        }
        #endregion

        #region Properties
        public string profile_id { get; set; }

        /// <summary>
        /// Nullable, so a missing value or rank stays distinct from 0.
        /// </summary>
        public System.Nullable<int> value { get; set; }

        public System.Nullable<int> rank { get; set; }

        /// <summary>
        /// The embedded profile is passed to AddValueToDictionary as an object, next to the plain
        /// profile_id string.
        /// </summary>
        public TProfile profile { get; set; }

        [JsonIgnore()]
        public override string ID
        {
            get { return null; }
            set { }
        }
        #endregion

        public override System.Collections.Generic.Dictionary<string, object> ToDictionary(bool skipNulls = false)
        {
            System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>();

            this.AddValueToDictionary("profile_id", this.profile_id, skipNulls, ref values);
            this.AddValueToDictionary("value", this.value, skipNulls, ref values);
            this.AddValueToDictionary("rank", this.rank, skipNulls, ref values);
            this.AddValueToDictionary("profile", this.profile, skipNulls, ref values);

            return values;
        }
    }

    /// <summary>
    /// Shorthand for the common case where scores carry the standard Profile type.
    /// </summary>
    public class Score : Score<Profile>
    {
        #region Constructor
        public Score()
        {

        }
        #endregion
    }
}
