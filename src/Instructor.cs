using UnityEngine;

/// <summary>
/// On-screen messages (hints, chat). A message stays for showSteps fixed steps; textCount counts
/// them down and is -1 when nothing shows. Persistent calls FixedUpdate itself while time is
/// stopped for a hint pause.
/// </summary>
public class Instructor : MonoBehaviour
{
	public static Instructor self;

	public MooSubText mainText;
	public MooSubText subText;

	public int showSteps = 150;

	[HideInInspector]
	public int textCount = -1;

	void Awake()
	{
		self = this;
	}

	public static bool isBusy
	{
		get { return self != null && self.textCount > -1; }
	}

	public static void flash(string inText, string inSubText = "", bool playSound = true)
	{
		if (self == null)
			return;
		self.mainText.text = inText;
		self.subText.text = inSubText;
		self.mainText.gameObject.SetActive(true);
		self.subText.gameObject.SetActive(inSubText != string.Empty);
		self.textCount = self.showSteps;
		if (playSound)
			SoundHandler.playClip(SoundHandler.self.clip_typewriter);
	}

	public static void setText(string inText)
	{
		flash(inText, string.Empty, false);
	}

	public static void hideAll()
	{
		if (self == null)
			return;
		self.textCount = -1;
		self.mainText.gameObject.SetActive(false);
		self.subText.gameObject.SetActive(false);
	}

	public void FixedUpdate()
	{
		if (textCount > -1)
		{
			textCount--;
			if (textCount == -1)
				hideAll();
		}
	}
}
