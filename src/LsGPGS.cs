using UnityEngine;

/// <summary>
/// Sign-in and leaderboards over the platform's social service (UnityEngine.Social).
/// </summary>
public class LsGPGS : MonoBehaviour
{
    // One leaderboard for each challenge tier.
    const string LEADERBOARD_CHALLENGE_NEWBIE = "leaderboard_challenge_newbie";
    const string LEADERBOARD_CHALLENGE_BRONZE = "leaderboard_challenge_bronze";
    const string LEADERBOARD_CHALLENGE_SILVER = "leaderboard_challenge_silver";
    const string LEADERBOARD_CHALLENGE_GOLD = "leaderboard_challenge_gold";
    const string LEADERBOARD_CHALLENGE_STAR = "leaderboard_challenge_star";

    /// <summary>
    /// Set by Awake and cleared by OnDestroy, so it is null before the object wakes. A later
    /// instance replaces an earlier one.
    /// </summary>
    public static LsGPGS Static = null;

    /// <summary>
    /// False until Initialize or a Login callback sets it.
    /// </summary>
    public bool isLogined = false;

    void Awake()
    {
        Static = this;
    }

    void OnDestroy()
    {
        Static = null;
    }

    /// <summary>
    /// Picks up a session that is already signed in.
    /// </summary>
    public void Initialize()
    {
        isLogined = Social.localUser.authenticated;
    }

    public void Login(System.Action<bool> inCallback)
    {
        // isLogined is updated before inCallback runs, so the callback already sees the new state.
        Social.localUser.Authenticate((success) =>
        {
            isLogined = success;
            inCallback(success);
        });
    }

    public void ReportScoreChallengeNewbie(int inScore)
    {
        ReportScore(inScore, LEADERBOARD_CHALLENGE_NEWBIE);
    }

    public void ReportScoreChallengeBronze(int inScore)
    {
        ReportScore(inScore, LEADERBOARD_CHALLENGE_BRONZE);
    }

    public void ReportScoreChallengeSilver(int inScore)
    {
        ReportScore(inScore, LEADERBOARD_CHALLENGE_SILVER);
    }

    public void ReportScoreChallengeGold(int inScore)
    {
        ReportScore(inScore, LEADERBOARD_CHALLENGE_GOLD);
    }

    public void ReportScoreChallengeStar(int inScore)
    {
        ReportScore(inScore, LEADERBOARD_CHALLENGE_STAR);
    }

    /// <summary>
    /// The int scores widen to long here. The result is only logged and is not retried on failure.
    /// </summary>
    void ReportScore(long inScore, string inLeaderboard)
    {
        Social.ReportScore(inScore, inLeaderboard, (success) =>
        {
            Debug.Log("LsGPGS.ReportScore - " + inLeaderboard + " - " + inScore + " - " + success);
        });
    }
}
