using UnityEngine;
using ArabicSupport;

public class FixGUITextCS : MonoBehaviour {
    public string text;

    public bool tashkeel = true;
    public bool hinduNumbers = true;

    // Use this for initialization
    void Start()
    {
        // Shapes the text once at start and writes it to the legacy GUIText component.
        gameObject.guiText.text = ArabicFixer.Fix(text, tashkeel, hinduNumbers);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
