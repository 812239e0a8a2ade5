/// <summary>
/// Fixed store identifiers.
/// </summary>
public class StaticBits
{
	public const string bundleID = "com.example.game";
	public const string moreGamesURL = "https://play.google.com/store/apps/details?id=" + bundleID;
}
