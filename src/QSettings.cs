/// <summary>
/// The graphics quality level to start with.
/// </summary>
public class QSettings
{
	public static int getQualityLevel()
	{
		return 1;
	}
}
