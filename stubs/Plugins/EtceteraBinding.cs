// Stand-in for prime31's EtceteraBinding (iOS rating prompt): records what was asked.
public static class EtceteraBinding
{
	public static string LastReviewTitle;
	public static string LastReviewUrl;

	public static void askForReview( int launchesUntilPrompt, int hoursUntilFirstPrompt, string title, string message, string iTunesUrl )
	{
		LastReviewTitle = title;
		LastReviewUrl = iTunesUrl;
	}
}
