using UnityEngine;

/// <summary>
/// Text helpers: colour tags of the form &lt;color=#rrggbb&gt;..&lt;/color&gt; (MooSubText strips
/// them with "&lt;.*?&gt;" for its shadow copy), prices and times.
/// </summary>
public class TT
{
	static string colour(string hex, string inString)
	{
		return "<color=#" + hex + ">" + inString + "</color>";
	}

	public static string blue(string inString) { return colour("00ffff", inString); }
	public static string green(string inString) { return colour("40ee40", inString); }
	public static string red(string inString) { return colour("f83636", inString); }
	public static string white(string inString) { return colour("ffffff", inString); }
	public static string grey(string inString) { return colour("999999", inString); }
	public static string yellow(string inString) { return colour("ffff00", inString); }

	/// <summary>
	/// Whole amount with thousands separators, e.g. 12500 gives "12,500".
	/// </summary>
	public static string price(int inVal)
	{
		return inVal.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Short form for buttons: 999 stays "999", 12500 gives "12.5K", 3000000 gives "3M".
	/// </summary>
	public static string formatLargeCurrency(int inVal)
	{
		System.Globalization.CultureInfo c = System.Globalization.CultureInfo.InvariantCulture;
		if (inVal >= 1000000)
			return (inVal / 1000000f).ToString("0.#", c) + "M";
		if (inVal >= 1000)
			return (inVal / 1000f).ToString("0.#", c) + "K";
		return inVal.ToString(c);
	}

	/// <summary>
	/// Seconds with one decimal, e.g. 9.25 gives "9.3"; a minute or more gives "m:ss.s".
	/// </summary>
	public static string formatTime(float inSeconds)
	{
		System.Globalization.CultureInfo c = System.Globalization.CultureInfo.InvariantCulture;
		if (inSeconds < 0)
			inSeconds = 0;
		int minutes = (int)(inSeconds / 60f);
		float seconds = inSeconds - minutes * 60;
		if (minutes == 0)
			return seconds.ToString("0.0", c);
		return minutes + ":" + seconds.ToString("00.0", c);
	}
}
