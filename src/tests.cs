/*
 * A Unity component with public methods that manually exercise backend calls: fetching random
 * profiles, synchronizing friends from those profile ids, reading the friend relation, clearing
 * the stored relation id and fetching the friends ladder. Results are only written to the Unity
 * log. NM must be assigned in the inspector before any method runs.
 */
using UnityEngine;
using Belvinia.Managers;
using Belvinia;
using System.Linq;

public class tests : MonoBehaviour
{
    public NetworkManagerUnity NM;
    /// <summary>
    /// This initializer runs when the component is constructed, before Start, so FM holds whatever
    /// FriendsManager.Instance is at that moment.
    /// </summary>
    public IFriendsManager FM = FriendsManager.Instance;

# region Unity

    void Start ()
    {
    }

    // Update is called once per frame
    void Update ()
    {
    }

#endregion

#region Backend Tests
    public void TestRandomProfiles()
    {
        NM.GetRandomProfiles(1, 8, 16,
            profiles => {
                Debug.Log(JSONConverter.ToJSON(profiles));
            });
    }

    public void TestFMSync()
    {
        // Takes the id of each returned profile, then synchronizes the friend relation with that
        // id array. Synchronize starts only after the profile request completes.
        NM.GetRandomProfiles(96,
            profiles =>
            {
                FM.Synchronize(profiles.Select(x => x.id).ToArray(), () => {
                    Debug.Log("Synchronize done");
                });
            });
    }

    public void GetMyRelation() {
        FM.Get(friends => {
            Debug.Log("Elements in relation: " + friends.Length);
        });
    }

    public void RemoveFriendRelationID() {
        // Clears the relation id in both the stored profile property and the friends manager's
        // cached value, so neither side keeps the old relation.
        NM.ProfilesService.CurrentProfile.SetKeyValueProperty<string>("friend_relation_id", null);

        FM.CurrentRelationID = null;
    }


    public void GetFriendsLadder() {
        // The error callback is empty, so a failed request produces no log output.
        NM.GetGlobalLadderFriendsScores(score => {
            Debug.Log("Received scores: " + score.Length);
        }, error => {
            
        });
    }


#endregion
}
