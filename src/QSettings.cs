/// <summary>
/// The graphics quality level to start with.
/// </summary>
public class QSettings
{
	public static int qualityLevel = 1;
	
	public static int getQualityLevel()
	{
		return qualityLevel;
	}
}
