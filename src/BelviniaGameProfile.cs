/*
 * Game-specific profile entity whose data sits in a typed PropertyCollection held by the
 * properties member. GetKeyValueProperty and SetKeyValueProperty map the PROPERTY_ constants by
 * hand to PropertyCollection members, and PropertyCollection.ToDictionary uses the same constants
 * as keys. Adding a property therefore needs a constant, a member, a case in both accessors and a
 * line in ToDictionary. Player and HeadToHeadRecord are nested entities stored inside the
 * collection. The profile's ToDictionary adds the collection under the key properties on top of
 * the base entries.
 */
using System.Collections.Generic;
using Belvinia;
using Belvinia.Entities;

/// <summary>
/// Belvinia Game Player
/// </summary>
public class BelviniaGameProfile : AbstractProfile
{
    // Key string values to propertiesContainer
    public const string PROPERTY_FRIEND_RELATION_ID = "friend_relation_id";
    public const string PROPERTY_FORMATION = "Formation";
    public const string PROPERTY_LEVEL = "Level";
    public const string PROPERTY_FACEBOOK_ID = "FacebookID";
	public const string PROPERTY_OVERALL_WINS = "OverallWins";
	public const string PROPERTY_OVERALL_LOSSES = "OverallLosses";
	public const string PROPERTY_OVERALL_DRAWS = "OverallDraws";
	public const string PROPERTY_OVERALL_WIN_RATIO = "OverallWinRatio";
    public const string PROPERTY_HEAD_TO_HEAD = "HeadToHead";
    public const string PROPERTY_CURRENT_STADIUM = "CurrentStadium";
	public const string PROPERTY_PERCEIVED_RANK = "PerceivedRank";
    public const string PROPERTY_MATCH_SCORES = "MatchScores";
	/// <summary>
	/// Used as Player's Name key in ToDictionary; it has no case in the profile's get or set
	/// switch.
	/// </summary>
	public const string NAME = "Name";

#region PublicMembers
    /// <summary>
    /// Leaves properties null, so the accessors throw NullReferenceException for known keys until
    /// it is assigned; CreateEmpty avoids this.
    /// </summary>
    public BelviniaGameProfile() {}

    /// <summary>
    /// Returns a profile whose properties is already an empty collection, so the key-value
    /// accessors work at once.
    /// </summary>
    public static BelviniaGameProfile CreateEmpty()
    {
        return new BelviniaGameProfile
            {
                properties = new PropertyCollection ()
            };
    }

    /// <summary>
    /// Win, loss and draw counts stored as the values of PropertyCollection.HeadToHead.
    /// </summary>
    public class HeadToHeadRecord : Entity
    {
        public HeadToHeadRecord() : base() { }
        
        /// <summary>
        /// ID always reads null and discards assignments, and JsonIgnore keeps it out of JSON;
        /// Player and PropertyCollection do the same.
        /// </summary>
        [JsonIgnore]
        public override string ID
        { 
            get
            {
                return null;
            }
            set
            {}
        }

        /// <summary>
        /// Writes the three counters under lower-case keys; as uint fields they are never null, so
        /// all three always reach AddValueToDictionary.
        /// </summary>
        public override Dictionary< string, object > ToDictionary(bool skipNulls)
        {
            Dictionary< string, object > result = new Dictionary< string, object >();
            AddValueToDictionary( "wins", wins, skipNulls, ref result );
            AddValueToDictionary( "losses", losses, skipNulls, ref result );
            AddValueToDictionary( "draws", draws, skipNulls, ref result );
            
            return result;
        }

        public uint wins;
        public uint losses;
        public uint draws;
    }

    /// <summary>
    /// One member of a formation; every field is a string or a nullable value, so each one can be
    /// left unset.
    /// </summary>
    public class Player : Entity
    {
        public Player() : base() { }
        
        public int? PlayerID { get; set; }
        public string DataID { get; set; }
        public string Name { get; set; }
        public int? EvolutionLevel { get; set; }
        public int? EvolutionProgress { get; set; }
        public string Skill { get; set; }
        public int? SkinColor { get; set; }
        public string Nationality { get; set; }
        public string PassivePowerSkillActivator { get; set; }
        
        [JsonIgnore]
        public override string ID
        { 
            get
            {
                return null;
            }
            set
            {}
        }

        public override Dictionary< string, object > ToDictionary(bool skipNulls)
        {
            Dictionary< string, object > result = new Dictionary< string, object >();
            AddValueToDictionary( "PlayerID", PlayerID, skipNulls, ref result );
            AddValueToDictionary( "DataID", DataID, skipNulls, ref result );
            // NAME equals "Name", so this key matches the property name, as the other keys here
            // do.
            AddValueToDictionary( NAME, Name, skipNulls, ref result );
            AddValueToDictionary( "EvolutionLevel", EvolutionLevel, skipNulls, ref result );
            AddValueToDictionary( "EvolutionProgress", EvolutionProgress, skipNulls, ref result );
            AddValueToDictionary( "Skill", Skill, skipNulls, ref result );
            AddValueToDictionary( "SkinColor", SkinColor, skipNulls, ref result );
            AddValueToDictionary( "Nationality", Nationality, skipNulls, ref result );
            AddValueToDictionary( "PassivePowerSkillActivator", PassivePowerSkillActivator, skipNulls, ref result );

            return result;
        }
    }

    /// <summary>
    /// Typed store behind the profile's key-value accessors; each member name equals the value of
    /// its PROPERTY_ constant, so the keys ToDictionary writes match the member names.
    /// </summary>
    public class PropertyCollection : Entity
    {
        public PropertyCollection() : base() { }
        
        /// <summary>
        /// Jagged array: an array of Player arrays, and each inner array can have its own length.
        /// </summary>
        public Player[][] Formation { get; set; }
        public int? Level { get; set; }
        public string FacebookID { get; set; }
		public uint? OverallWins { get; set; }
		public uint? OverallLosses { get; set; }
		public uint? OverallDraws { get; set; }
		public double? OverallWinRatio { get; set; }
		public Dictionary< string, HeadToHeadRecord > HeadToHead { get; set; }
        public string friend_relation_id { get; set; }
        public int? CurrentStadium { get; set; }
		public int? PerceivedRank { get; set; }
        public Dictionary< string, string > MatchScores { get; set; }

        [JsonIgnore]
        public override string ID
        { 
            get
            {
                return null;
            }
            set
            {}
        }

        /// <summary>
        /// Keys come from the PROPERTY_ constants, so renaming a constant changes both the
        /// serialised key and the accessor key.
        /// </summary>
        public override Dictionary< string, object > ToDictionary(bool skipNulls)
        {
            Dictionary< string, object > result = new Dictionary< string, object >();
            AddValueToDictionary( PROPERTY_FORMATION, Formation, skipNulls, ref result );
            AddValueToDictionary( PROPERTY_LEVEL, Level, skipNulls, ref result );
            AddValueToDictionary( PROPERTY_FACEBOOK_ID, FacebookID, skipNulls, ref result );
			AddValueToDictionary( PROPERTY_OVERALL_WINS, OverallWins, skipNulls, ref result );
			AddValueToDictionary( PROPERTY_OVERALL_LOSSES, OverallLosses, skipNulls, ref result );
			AddValueToDictionary( PROPERTY_OVERALL_DRAWS, OverallDraws, skipNulls, ref result );
			AddValueToDictionary( PROPERTY_OVERALL_WIN_RATIO, OverallWinRatio, skipNulls, ref result );
			AddValueToDictionary( PROPERTY_HEAD_TO_HEAD, HeadToHead, skipNulls, ref result );
			AddValueToDictionary( PROPERTY_FRIEND_RELATION_ID, friend_relation_id, skipNulls, ref result );
            AddValueToDictionary( PROPERTY_CURRENT_STADIUM, CurrentStadium, skipNulls, ref result );
            AddValueToDictionary( PROPERTY_PERCEIVED_RANK, PerceivedRank, skipNulls, ref result );
            AddValueToDictionary( PROPERTY_MATCH_SCORES, MatchScores, skipNulls, ref result );

            return result;
        }
    }

    /// <summary>
    /// Null after the parameterless constructor; CreateEmpty sets it to an empty collection.
    /// </summary>
    public PropertyCollection properties { get; set; }

    /// <summary>
    /// Matches propertyName against the PROPERTY_ constants and returns the matching member cast
    /// with as. A type that is neither the member's type nor object throws InvalidCastException,
    /// and an unknown name, including NAME, throws KeyNotFoundException. Example:
    /// GetKeyValueProperty&lt;object&gt;("Level") returns a boxed 3 when Level is 3 and null when
    /// Level is unset.
    /// </summary>
    public override T GetKeyValueProperty<T>( string propertyName )
    {
        switch ( propertyName )
        {
        // This key accepts only string; asking for object throws here, unlike every other key.
        case PROPERTY_FRIEND_RELATION_ID:
            if (typeof( T ) == typeof ( string ))
            {
                return properties.friend_relation_id as T;
            }
            throw new System.InvalidCastException();
        case PROPERTY_FORMATION:
            if ( ( typeof( T ) == typeof ( Player[][] ) ) || ( typeof( T ) == typeof ( object ) ) )
            {
                return properties.Formation as T;
            }
            throw new System.InvalidCastException();
        case PROPERTY_LEVEL:
            if ( ( typeof( T ) == typeof ( int?) ) || ( typeof( T ) == typeof ( object ) ) )
            {
                return properties.Level as T;
            }
            throw new System.InvalidCastException();
        case PROPERTY_FACEBOOK_ID:
            if ( (typeof( T ) == typeof ( string) ) || ( typeof( T ) == typeof ( object ) ) )
            {
                return properties.FacebookID as T;
            }
            throw new System.InvalidCastException();
		case PROPERTY_OVERALL_WINS:
			if ( ( typeof( T ) == typeof ( uint? ) ) || ( typeof( T ) == typeof ( object ) ) )
			{
				return properties.OverallWins as T;
			}
			throw new System.InvalidCastException();
		case PROPERTY_OVERALL_LOSSES:
			if ( ( typeof( T ) == typeof ( uint? ) ) || ( typeof( T ) == typeof ( object ) ) )
			{
				return properties.OverallLosses as T;
			}
			throw new System.InvalidCastException();
		case PROPERTY_OVERALL_DRAWS:
			if ( ( typeof( T ) == typeof ( uint? ) ) || ( typeof( T ) == typeof ( object ) ) )
			{
				return properties.OverallDraws as T;
			}
			throw new System.InvalidCastException();
		case PROPERTY_OVERALL_WIN_RATIO:
			if ( ( typeof( T ) == typeof ( double? ) ) || ( typeof( T ) == typeof ( object ) ) )
			{
				return properties.OverallWinRatio as T;
			}
			throw new System.InvalidCastException();
        case PROPERTY_HEAD_TO_HEAD:
			// The dictionary itself is returned, not a copy, so a caller's changes to it alter the
			// profile.
			if ( ( typeof( T ) == typeof ( Dictionary< string, HeadToHeadRecord > ) ) || ( typeof( T ) == typeof ( object ) ) )
			{
				return properties.HeadToHead as T;
			}
			throw new System.InvalidCastException();
        case PROPERTY_CURRENT_STADIUM:
            if ( ( typeof( T ) == typeof ( int? ) ) || ( typeof( T ) == typeof ( object ) ) )
            {
                return properties.CurrentStadium as T;
            }
            throw new System.InvalidCastException();
        case PROPERTY_PERCEIVED_RANK:
            if ( ( typeof( T ) == typeof ( int? ) ) || ( typeof( T ) == typeof ( object ) ) )
            {
                return properties.PerceivedRank as T;
            }
            throw new System.InvalidCastException();
        case PROPERTY_MATCH_SCORES:
            if ( ( typeof( T ) == typeof ( Dictionary< string, string > ) ) || ( typeof( T ) == typeof ( object ) ) )
            {
                return properties.MatchScores as T;
            }
            throw new System.InvalidCastException();
        default:
            throw new System.Collections.Generic.KeyNotFoundException( propertyName );
        }
    }

    /// <summary>
    /// Assigns value with as, so a value of another type stores null: setting Level with a boxed
    /// long clears Level. Unknown names, including NAME, are ignored without an error, unlike the
    /// getter.
    /// </summary>
    public override void SetKeyValueProperty<T>( string propertyName, T value )
    {
        switch ( propertyName )
        {
        case PROPERTY_FRIEND_RELATION_ID:
            properties.friend_relation_id = value as string;
            break;
        case PROPERTY_FORMATION:
            properties.Formation = value as Player[][];
            break;
        case PROPERTY_LEVEL:
            properties.Level = value as int?;
            break;
        case PROPERTY_FACEBOOK_ID:
            properties.FacebookID = value as string;
            break;
		case PROPERTY_OVERALL_WINS:
			properties.OverallWins = value as uint?;
			break;
		case PROPERTY_OVERALL_LOSSES:
			properties.OverallLosses = value as uint?;
			break;
		case PROPERTY_OVERALL_DRAWS:
			properties.OverallDraws = value as uint?;
			break;
		case PROPERTY_OVERALL_WIN_RATIO:
			properties.OverallWinRatio = value as double?;
			break;
		case PROPERTY_HEAD_TO_HEAD:
			properties.HeadToHead = value as Dictionary< string, HeadToHeadRecord >;
			break;
        case PROPERTY_CURRENT_STADIUM:
            properties.CurrentStadium = value as int?;
            break;
		case PROPERTY_PERCEIVED_RANK:
			properties.PerceivedRank = value as int?;
			break;
        case PROPERTY_MATCH_SCORES:
            properties.MatchScores = value as Dictionary< string, string >;
            break;
        }
    }

    /// <summary>
    /// Starts from the base class's entries and adds the whole PropertyCollection under the key
    /// properties.
    /// </summary>
    public override Dictionary< string, object > ToDictionary(bool skipNulls)
    {
        Dictionary< string, object > result = base.ToDictionary( skipNulls );
        AddValueToDictionary( "properties", properties, skipNulls, ref result );

        return result;
    }
#endregion
}
