/*
 * Keeps one scene instance reachable through Instance: any later duplicate destroys its own
 * GameObject in Awake. Start runs Initialize, and ReportAchievement's progress defaults to 100.
 */
using UnityEngine;

public class GameCenterManager : MonoBehaviour
{
    #region Singleton

    private static GameCenterManager _instance = null;
    
    public static GameCenterManager Instance
    {
        get
        {
            return _instance;
        }
    }
    
    void Awake()
    {
        if ( _instance != null )
        {
            GameObject.Destroy( gameObject );
            return;
        }
        
        _instance = this;
    }
    
    void Start()
    {
        Initialize();
    }
    
    #endregion
    private void Initialize()
    {
    }
    
    public void ReportAchievement( AchievementType achievType, float progress = 100f )
    {
    }
}
