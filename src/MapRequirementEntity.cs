/*
 * Parses one level requirement, made of a type and two numeric parameters, from a decoded JSON
 * hashtable. It returns null when the type is empty, so the caller drops the entry.
 */
using System.Collections;
using UnityEngine;

public class MapRequirementEntity
{
	public EnumRequirements RequirementType;
    public int RequirementParam1;
    public int RequirementParam2;
	public MapRequirementEntity()
	{
	}
    
    public MapRequirementEntity(EnumRequirements requirementType, int requirementParam1, int requirementParam2)
    {
        RequirementType = requirementType;
        RequirementParam1 = requirementParam1;
        RequirementParam2 = requirementParam2;
    }

    public static MapRequirementEntity CreateFromJSON(Hashtable mapRequirementEntityData)
    {
        MapRequirementEntity ret = new MapRequirementEntity();
        // Requirement_Type and both parameter keys must be present, because a missing key yields
        // null and ToString throws.
        string strType = mapRequirementEntityData["Requirement_Type"].ToString();

        if (string.IsNullOrEmpty(strType))
            return null;
        
        string strParam1 = mapRequirementEntityData["Requirement_Param1"].ToString();
        string strParam2 = mapRequirementEntityData["Requirement_Param2"].ToString();

        // The type text is parsed as an integer and cast to the enum, so "2" becomes
        // (EnumRequirements)2.
        ret.RequirementType = (EnumRequirements)(int.Parse(strType));

        // Empty parameters default to 0, so a requirement may supply only one of them.
        ret.RequirementParam1 = string.IsNullOrEmpty(strParam1) ? 0 : int.Parse(strParam1);
        ret.RequirementParam2 = string.IsNullOrEmpty(strParam2) ? 0 : int.Parse(strParam2);
        
        return ret;
    }
}
