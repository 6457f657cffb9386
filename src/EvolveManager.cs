/*
 * Static rules for evolving a player by fusing another into it. They cover XP from the fused
 * player's stars with a same-card or same-position bonus, the XP and gold each level needs, and
 * the star-part count for a progress percentage.
 */
using UnityEngine;

public class EvolveManager {

    public static float EvolvePriceMultiplier = 1f;

    public static float[] PercentStatChangeOnStarParts = new float[] { 0, 0.15f, 0.30f, 0.45f, 0.60f };

    //How many exp point granted from eating this player
    public static int XPGrantedFromFusedPlayer(PlayerEntity _PlayerToEvolve,PlayerEntity  _FusedPlayerEntity)
    {
        int XPforStars = 0;

        int fusedPlayerStars = _FusedPlayerEntity.CurrentStars;

        // Star counts outside 1 to 6 grant no XP.
        switch (fusedPlayerStars)
        {
            case 1:
                XPforStars += 10;
                break;
            case 2:
                XPforStars += 25;
                break;
            case 3:
                XPforStars += 40;
                break;
            case 4:
                XPforStars += 60;
                break;
            case 5:
                XPforStars += 100;
                break;
            case 6:
                XPforStars += 200;
                break;
        }

        int bonusValue = 0;//final % value for cards

        // A matching card takes the 50 % bonus even when the positions also match; the two bonuses
        // never stack.
        if (IsTheSameCard(_PlayerToEvolve, _FusedPlayerEntity))
            bonusValue += 50;
        else if (IsTheSamePlayerPosition(_PlayerToEvolve, _FusedPlayerEntity))
            bonusValue += 25;
       
        if (bonusValue > 0)
        {
            // Integer arithmetic truncates. Example: 3 stars with the same card gives 40 +
            // 2000/100 = 60; 1 star with the same position gives 10 + 250/100 = 12.
            XPforStars += (XPforStars * bonusValue) / 100;
        }
        return XPforStars;
    }
    //Check if two entities is the same card(stars,ID) 
    public static bool IsTheSameCard(PlayerEntity entityOne,PlayerEntity entityTwo)
    {
        return ((entityOne.CurrentStars == entityTwo.CurrentStars) && (entityOne.DataID == entityTwo.DataID));
    }
    //Check if they have the same position(orb)
    public static bool IsTheSamePlayerPosition(PlayerEntity entityOne,PlayerEntity entityTwo)
    {
        return (entityOne.MajorStat.Orb == entityTwo.MajorStat.Orb);
    }
    //Exp points we need to reach next level
    public static int XpNeededForReachNextLevel(int currentLevel)
    {
        switch (currentLevel)
        {
            case 1:
                return 30;
            case 2:
                return 75;
            case 3:
                return 150;
            case 4:
                return 300;
            case 5:
                return 500;
        }
        return 0;
    }

    //Total gold cost to reach next level
    public static int CostForFullLevelEvolve(int currentLevel)
    {
        switch (currentLevel)
        {
            case 1:
                return 250;
            case 2:
                return 750;
            case 3:
                return 2000;
            case 4:
                return 5000;
            case 5:
                return 10000;
        }
        return 0;
    }

    //Gold cost for one exp point
    public static float CostForOneExpPoint(int currentLevel)
    {
        // Example: level 3 gives 2000 / 150 ≈ 13.33; levels outside 1 to 5 give 0 / 0, which is
        // NaN in float division.
        return (float)CostForFullLevelEvolve(currentLevel) / (float)XpNeededForReachNextLevel(currentLevel);
    }

    //Count of equipped star parts
    public static int GetStarPartCountForProgressPercent(float percent)
    {
        if (percent >= 100.0f)
            return 5;

        //Only whole level counts
        percent /= 20.0f;
        // Example: 59 becomes 2.95 and returns 2; 99 returns 4; only 100 or more reaches 5.
        int evolveLevel = (int)percent;
        if (evolveLevel > 4)
            evolveLevel = 4;
        return evolveLevel;
    }
}
