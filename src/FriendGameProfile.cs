/// <summary>
/// Plain data holder joining a friend's profile records with score, win ratio, rank and per-match
/// scores.
/// </summary>
public class FriendGameProfile {
	public BelviniaGameProfile belviniaGameProfile;
	public FBFriend FBFriendEntity;
	public bool isUser;
	public int score;
	public System.Collections.Generic.Dictionary<string, string> matchScores;
	public float winRatio;
	public int rank;
}
