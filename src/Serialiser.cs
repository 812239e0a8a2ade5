using UnityEngine;

/// <summary>
/// Int arrays in PlayerPrefs, stored as one comma-separated string.
/// </summary>
public class Serialiser
{
	public static void serialiseIntArray(string inKey, int[] inArray)
	{
		PlayerPrefs.SetString(inKey, string.Join(",", inArray));
	}
	
	/// <summary>
	/// Always inLength long; entries missing or unreadable in the stored string take inDefault.
	/// </summary>
	public static int[] loadIntArray(string inKey, int inLength, int inDefault)
	{
		int[] result = new int[inLength];
		string[] parts = PlayerPrefs.GetString(inKey, string.Empty).Split(',');
		for (int i = 0; i < inLength; i++)
		{
			int val;
			result[i] = (i < parts.Length && int.TryParse(parts[i], out val)) ? val : inDefault;
		}
		return result;
	}
}
