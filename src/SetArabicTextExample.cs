using UnityEngine;
using ArabicSupport;

public class SetArabicTextExample : MonoBehaviour
{
    public string text;

    /// <summary>
    /// Not read; shaping below always uses tashkeel and Hindu numerals.
    /// </summary>
    public bool tash;

    // Use this for initialization
    void Start()
    {
        // Both options are fixed to true here.
        gameObject.guiText.text = ArabicFixer.Fix(text, true, true);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
