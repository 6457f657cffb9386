/*
 * Writes the player and opponent scores into two text meshes, and labels the opponent with a
 * localized two-player or computer string depending on whether the current game is PVP.
 */
using UnityEngine;

public class ScoreBoardController : MonoBehaviour
{
    public tk2dTextMesh Text;
    public tk2dTextMesh TextOpponent;
    public tk2dTextMesh OpponentName;

    void Start()
    {
    
    }

    void Update()
    {
    
    }
    
    public void SetScore(int playerScore, int opponentScore)
    {
        // "D1" gives at least one digit with no padding, so 7 shows as "7" and 12 as "12".
        Text.text = playerScore.ToString("D1");
        TextOpponent.text = opponentScore.ToString("D1");
    }

    public void SetOpponentName()
    {
        if (SharedManager.Instance.IsCurrentGamePVP)
        {
            OpponentName.text = Localization.instance.Get("ID_MATCH_HUD_2P");
        }
        else
        {
            OpponentName.text = Localization.instance.Get("ID_MATCH_HUD_COM");
        }
    }
}
