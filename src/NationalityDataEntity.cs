/*
 * Parses one nationality's male and female first names and its per-ethnicity probabilities from a
 * decoded JSON hashtable. Names come from arrays of objects with a "name" key, and the
 * probabilities fill EthnicityProbability by array position.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class NationalityDataEntity
{
    public EnumNationality Nationality;
    public List<string> MaleNames;
    public List<string> FemaleNames;
    /// <summary>
    /// One slot per ethnicity, indexed by the enum's integer value.
    /// </summary>
    public int[] EthnicityProbability = new int[(int)EnumPlayerEthnicity.Count];
	public NationalityDataEntity()
	{
	}

    public static NationalityDataEntity CreateFromJSON(Hashtable nationalityEntityData)
    {
        NationalityDataEntity ret = new NationalityDataEntity();
        // The nationality string is mapped through GameGlobals.StringToNationality.
        ret.Nationality = GameGlobals.StringToNationality(nationalityEntityData["nationality"].ToString());
        ret.MaleNames = new List<string>();
        ret.FemaleNames = new List<string>();
        
        // males and females are required arrays, while ethnicities may be absent.
        ArrayList male_names = nationalityEntityData["males"] as ArrayList;
        ArrayList female_names = nationalityEntityData["females"] as ArrayList;
        ArrayList ethnicities = nationalityEntityData["ethnicities"] as ArrayList;

        for (int i = 0; i < male_names.Count; i++)
        {
            ret.MaleNames.Add((male_names[i] as Hashtable)["name"].ToString());
        }

        for (int i = 0; i < female_names.Count; i++)
        {
            ret.FemaleNames.Add((female_names[i] as Hashtable)["name"].ToString());
        }

        if(ethnicities != null)
        {
            for (int i = 0; i < ethnicities.Count; i++)
            {
                // The i-th entry fills slot i, so the JSON order must match the enum. More entries
                // than EnumPlayerEthnicity.Count throw IndexOutOfRangeException, and fewer leave
                // the remaining slots at 0.
                ret.EthnicityProbability[i] = int.Parse((ethnicities[i] as Hashtable)["probability"].ToString());
            }
        }
        else
        {
            // Without ethnicities, every probability is 0.
            for (int i = 0; i < (int)EnumPlayerEthnicity.Count; i++)
            {
                ret.EthnicityProbability[i] = 0;
            }
        }
        
        return ret;
    }
}
