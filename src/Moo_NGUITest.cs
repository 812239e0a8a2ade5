/*
 * Runs the intro menu that show displays under "moo_intro": show first requests an interstitial ad
 * and clears the level. Play goes to level select if the controls question was already answered,
 * otherwise to tilt select. Jeep and sandbox run the unlock checks with returnToLevelSelect false,
 * so locked messages come back to Moo_Intro.
 */
using UnityEngine;

public class Moo_NGUITest : MooMenu
{
    public override void safeStart()
    {
    }

    public override void safeUpdate()
    {
        // While testing is set, every update forces world 0 and shows level select.
        if (Persistent.testing)
        {
            LevelManager.currentWorld = 0;
            Moo_LevelSelectSimple.show();
        }

        // Return and Space both act as the play button.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            buttonPressed("play");
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            buttonPressed("play");
        }

        Persistent.checkEscapeKeyForExitScreen();
    }

    private void gogogo()
    {
        
        // A missing key reads as 0, so a first run goes to tilt select.
        if (PlayerPrefs.GetInt("asked_for_controls_new",0) > 0)
        {
            Moo_LevelSelectSimple.show();
        }
        else
        {
            Moo_TiltSelect.show();
        }
    }

    public static new void show()
    {
        AdHandler.showInterstitial(true);
        LevelManager.ClearLevel(false);

        MooManager.show("moo_intro");
    }

    public override void buttonPressed(string inString)
    {
        if (inString == "jeep")
        {
            Moo_LevelSelectSimple.attemptJeep(false);
        }
        
        if (inString == "sandbox")
        {
            Moo_LevelSelectSimple.attemptSandbox(false);
        }
        
        if (inString == "options")
        {
            Moo_TiltSelect.show();
        }
        
        if (inString == "play")
        {
            gogogo();
        }
        if (inString == "shop")
        {
            MooManager.show("moo_shop");
        }
    }
}
