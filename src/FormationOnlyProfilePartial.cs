/*
 * Entity that carries only a profile's formation and reports a null ID.
 */
using System.Collections.Generic;
using Belvinia;
using Belvinia.Entities;

/// <summary>
/// Partial profile data holding only the formation
/// </summary>
public class FormationOnlyProfilePartial : Entity
{
    public FormationOnlyProfilePartial()
    {
    }
    
    public BelviniaGameProfile.Player[][] Formation { get; set; }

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
        // Uses the same "Formation" key as PROPERTY_FORMATION in BelviniaGameProfile, so this
        // entry matches the full profile's formation entry.
        AddValueToDictionary( "Formation", Formation, skipNulls, ref result );
        
        return result;
    }
}
