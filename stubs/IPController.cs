// Stand-in for IPController, the native bridge to in-app purchase, the share sheet and the
// leaderboard. There is no store here: every purchase answers unpaid.
using System;

public class IPController
{
    public static IPController instance = new IPController();
    public const string PURCHASED = "PURCHASED";
    public static event Action<int, string> OnProductPurchasedAtIndex;

    /// <summary>Only a test's own call sets this, to have the store answer paid.</summary>
    internal static bool answerPaid;
    int reportedScore;

    public void BuyItemAtIndex(int index)
    {
        string answer = answerPaid ? PURCHASED : "NOT_PURCHASED";
        Console.WriteLine("store: item " + index + " " + answer);
        OnProductPurchasedAtIndex?.Invoke(index, answer);
    }

    public void SharingScreenshotWithMessage(string message) => Console.WriteLine("share: " + message);

    public void ReportScoreToLeaderboard(int score) => reportedScore = score;

    public void ShowLeaderBoard() => Console.WriteLine("leaderboard: best " + reportedScore);
}
