/*
 * Links the player's Facebook friends to backend profiles. SynchronizeFacebookFriends waits for
 * init, retrying every two seconds up to ten times, then fetches profiles whose FacebookID belongs
 * to friends with the app installed. The newest profile per ID goes to FriendsProfilesListCached,
 * friends are grouped by their current stadium into stadiumsInfoCached for map avatars, and the
 * profile IDs go to FriendsManager.Synchronize. GetFriendsScores then fills scores into the cached
 * list, and this also happens on errors before errorCallback runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvinia;
using Belvinia.Entities;

public partial class NetworkManagerUnity
{
    private static int CompareProfilesByUpdateDate(BelviniaGameProfile x, BelviniaGameProfile y)
    {
        // Comparing y with x sorts newest first; both profiles need an updated value.
        return y.updated.Value.CompareTo(x.updated.Value);
    }

    /// <summary>
    /// Replaced as a whole by each sync, not merged.
    /// </summary>
    public static List<FriendGameProfile> FriendsProfilesListCached = new List<FriendGameProfile>();
    public static Dictionary<int, System.Collections.Generic.List<FBFriend>> stadiumsInfoCached = new Dictionary<int, System.Collections.Generic.List<FBFriend>>();

    /// <summary>
    /// Yields only the IDs of friends who have the app installed.
    /// </summary>
    private static IEnumerable<string> GetProfileIds(System.Collections.Generic.List<FBFriend> friends)
    {
        foreach (var friend in friends)
        {
            if (friend.appInstalled)
            {
                yield return friend.ID;
            }
        }
    }

    public void SynchronizeFacebookFriends(List<FBFriend> friends, Action callback, Action<Exception> errorCallback)
    {
        if (!this.IsInitiated)
        {
            // Attempts 1 to 10 schedule a retry; the eleventh reports an error and resets the
            // count.
            this._synchronizeAttempts++;
            if (this._synchronizeAttempts > 10)
            {
                this._synchronizeAttempts = 0;
                CallbackTools.NotifyError(
                    new Belvinia.InvalidOperationException(
                        "IsInitiated: false. Try again later from Facebook callback"),
                    errorCallback);
                return;
            }
            CallbackTools.CallLater(this, 2.0f, () => this.SynchronizeFacebookFriends(friends, callback, errorCallback));
            return;
        }

        this._synchronizeAttempts = 0;

        var criteria = new Criteria();
        criteria.Filters.AddSimpleValueFilter("FacebookID", GetProfileIds(friends));
        var stadiumsInfo = new Dictionary<int, List<FBFriend>>();

        var realCallback = new Action(
            () => {
                if (MapMenuManager.Instance != null)
                {
                    MapMenuManager.Instance.SetStadiumAvatars(stadiumsInfo);
                }
                stadiumsInfoCached = stadiumsInfo;
                this.GetFriendsScores(callback);
            });

        // Also used when the profile fetch fails, in which case the stadium grouping passed on is
        // empty.
        var realExceptionCallback = new Action<Exception>(ex =>
        {
            if (MapMenuManager.Instance != null)
            {
                MapMenuManager.Instance.SetStadiumAvatars(stadiumsInfo);
            }
            stadiumsInfoCached = stadiumsInfo;
            this.GetFriendsScores(() =>
            {
                if (errorCallback != null)
                {
                    errorCallback(ex);
                }
            });
        });
        this.ProfilesService.Get(
                                    criteria,
                                    delegate (BelviniaGameProfile[] AllProfiles)
                                    {
                                        var friendGameProfiles = FilterProfilesFacebookIds(AllProfiles.ToList(), friends);

                                        FriendsProfilesListCached = friendGameProfiles;

                                        int currentStadium;
                                        FBFriend friend;

                                        var playerEntities = new LinkedList<string>();
                                        foreach (var friendGameProfile in friendGameProfiles)
                                        {
                                            var profile = friendGameProfile.belviniaGameProfile;
                                            playerEntities.AddLast(profile.id);

                                            // A missing stadium counts as 0, and only stadiums
                                            // above 0 with a matched friend are grouped.
                                            currentStadium = !profile.properties.CurrentStadium.HasValue ? 0 :  profile.properties.CurrentStadium.Value;

                                            if (currentStadium > 0)
                                            {
                                                friend = friendGameProfile.FBFriendEntity;
                                                if (friend != null)
                                                {
                                                    if (!stadiumsInfo.ContainsKey(currentStadium))
                                                    {
                                                        stadiumsInfo.Add(currentStadium, new List<FBFriend>());
                                                    }

                                                    stadiumsInfo[currentStadium].Add(friend);
                                                }
                                            }
                                        }

                                        this.FriendsManager.Synchronize(playerEntities, realCallback, realExceptionCallback);
                                    },
                                    realExceptionCallback);
    }
}
